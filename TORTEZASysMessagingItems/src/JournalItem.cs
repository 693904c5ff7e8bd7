using System;
using System.Collections;
using System.Collections.Generic;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// A journal entry.
    /// </summary>
    [System.Serializable()]
    public class JournalItem : GenericMessageItem
    {
        #region Variables

        private string m_strFolderPath;
        private GenericItemID m_objJournal_ID;
        private string m_strType;
        private string m_strTypeDescription;
        private string m_strCompanies;
        private string m_strContacts;
        private DateTime m_dtStart;
        private DateTime m_dtEnd;
        private int m_intDuration;
        private bool m_blnPrivate;
        private bool m_blnReminderSet;
        private int m_intReminderMinutesBeforeStart;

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
        public GenericItemID Journal_ID
        {
            get { return m_objJournal_ID; }
            set { m_objJournal_ID = value; }
        }
        /// <summary>
        /// Kind of the entry
        /// </summary>
        public string Type
        {
            get { return m_strType; }
            set { m_strType = value; }
        }
        /// <summary>
        /// Description of the kind
        /// </summary>
        public string TypeDescription
        {
            get { return m_strTypeDescription; }
            set { m_strTypeDescription = value; }
        }
        /// <summary>
        /// Companies separated by ':'
        /// </summary>
        public string Companies
        {
            get { return m_strCompanies; }
            set { m_strCompanies = value; }
        }
        /// <summary>
        /// Contact of the entry
        /// </summary>
        public string Contacts
        {
            get { return m_strContacts; }
            set { m_strContacts = value; }
        }
        /// <summary>
        /// Start time
        /// </summary>
        public DateTime Start
        {
            get { return m_dtStart; }
            set { m_dtStart = value; }
        }
        /// <summary>
        /// End time
        /// </summary>
        public DateTime End
        {
            get { return m_dtEnd; }
            set { m_dtEnd = value; }
        }
        /// <summary>
        /// Length in minutes
        /// </summary>
        public int Duration
        {
            get { return m_intDuration; }
            set { m_intDuration = value; }
        }
        /// <summary>
        /// True for a private entry
        /// </summary>
        public bool Private
        {
            get { return m_blnPrivate; }
            set { m_blnPrivate = value; }
        }
        /// <summary>
        /// True when a reminder is set
        /// </summary>
        public bool ReminderSet
        {
            get { return m_blnReminderSet; }
            set { m_blnReminderSet = value; }
        }
        /// <summary>
        /// Minutes of the reminder before the start
        /// </summary>
        public int ReminderMinutesBeforeStart
        {
            get { return m_intReminderMinutesBeforeStart; }
            set { m_intReminderMinutesBeforeStart = value; }
        }

        #endregion
    }
}
