using System;
using System.Collections;
using System.Collections.Generic;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// A note.
    /// </summary>
    [System.Serializable()]
    public class NoteItem : GenericMessageItem
    {
        #region Variables

        private string m_strFolderPath;
        private GenericItemID m_objNote_ID;
        private int m_intColor;

        #endregion

        #region Properties

        /// <summary>
        /// Path of the source folder
        /// </summary>
        public string FolderPath
        {
            get { return m_strFolderPath; }
            set { m_strFolderPath = value; }
        }
        /// <summary>
        /// Id of the item and its folder
        /// </summary>
        public GenericItemID Note_ID
        {
            get { return m_objNote_ID; }
            set { m_objNote_ID = value; }
        }
        /// <summary>
        /// 0 blue, 1 green, 2 pink, 3 white, 4 yellow
        /// </summary>
        public int Color
        {
            get { return m_intColor; }
            set { m_intColor = value; }
        }

        #endregion
    }
}
