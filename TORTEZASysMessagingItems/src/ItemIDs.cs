using System;
using System.Collections;
using System.Collections.Generic;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// Id of an item and of the folder that holds it.
    /// </summary>
    [System.Serializable()]
    public class GenericItemID
    {
        #region Variables

        /// <summary>
        /// Id of the item
        /// </summary>
        public string m_strItemID;
        /// <summary>
        /// Id of its folder
        /// </summary>
        public GenericFolderID m_objFolderID;

        #endregion

    }

    /// <summary>
    /// Id of a folder.
    /// </summary>
    [System.Serializable()]
    public class GenericFolderID
    {
        #region Variables

        /// <summary>
        /// Id of the folder
        /// </summary>
        public string m_strFolderID;

        #endregion

    }
}
