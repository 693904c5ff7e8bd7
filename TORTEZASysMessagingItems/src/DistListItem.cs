using System;
using System.Collections;
using System.Collections.Generic;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// A distribution list.
    /// </summary>
    [System.Serializable()]
    public class DistListItem : GenericMessageItem
    {
        #region Variables

        private string m_strFolderPath;
        private GenericItemID m_objDistList_ID;
        private string m_strDLName;
        private List<DistListEntry> m_objMembers;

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
        public GenericItemID DistList_ID
        {
            get { return m_objDistList_ID; }
            set { m_objDistList_ID = value; }
        }
        /// <summary>
        /// Name of the list
        /// </summary>
        public string DLName
        {
            get { return m_strDLName; }
            set { m_strDLName = value; }
        }
        /// <summary>
        /// The members
        /// </summary>
        public List<DistListEntry> Members
        {
            get { return m_objMembers; }
            set { m_objMembers = value; }
        }

        #endregion
    }

    /// <summary>
    /// One member of a distribution list.
    /// </summary>
    [System.Serializable()]
    public class DistListEntry
    {
        #region Variables

        private string m_strName;
        private string m_strEmailID;

        #endregion

        #region Properties

        /// <summary>
        /// Name of the member
        /// </summary>
        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }
        /// <summary>
        /// Address of the member
        /// </summary>
        public string EmailID
        {
            get { return m_strEmailID; }
            set { m_strEmailID = value; }
        }

        #endregion
    }
}
