using System;
using System.Collections;
using System.Collections.Generic;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// A folder of the mail store.
    /// </summary>
    [System.Serializable()]
    public class Folder
    {
        #region Variables

        /// <summary>
        /// Id of the folder
        /// </summary>
        public string m_strFolderID;
        /// <summary>
        /// Name of the folder
        /// </summary>
        public string m_strFolderName;
        /// <summary>
        /// Path of the folder, names separated by '\\'
        /// </summary>
        public string m_folderPath;
        /// <summary>
        /// Kind of the folder
        /// </summary>
        public FolderType m_FolderType;

        #endregion

    }
}
