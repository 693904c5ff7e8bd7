using System;
using System.Collections;
using System.Collections.Generic;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// A task.
    /// </summary>
    [System.Serializable()]
    public class TaskItem : GenericMessageItem
    {
        #region Variables

        private string m_strFolderPath;
        private GenericItemID m_objTask_ID;
        private DateTime m_dtStartDate;
        private DateTime m_dtDueDate;
        private DateTime m_dtEndDate;
        private DateTime m_dtCommonStart;
        private DateTime m_dtCommonEnd;
        private string m_strCompanies;
        private string m_strOwner;
        private bool m_blnTeamTask;
        private int m_intPriority;
        private Status m_objStatus;
        private int m_intPercentComplete;
        private bool m_blnReminderSet;
        private int m_intReminderMinutesBeforeStart;
        private bool m_blnReminderPlaySound;
        private string m_strReminderSoundFile;
        private DateTime m_dtReminderTime;
        private bool m_blnIsRecurring;
        private Recurrence m_objObjectRecurrence;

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
        public GenericItemID Task_ID
        {
            get { return m_objTask_ID; }
            set { m_objTask_ID = value; }
        }
        /// <summary>
        /// Start date
        /// </summary>
        public DateTime StartDate
        {
            get { return m_dtStartDate; }
            set { m_dtStartDate = value; }
        }
        /// <summary>
        /// Due date
        /// </summary>
        public DateTime DueDate
        {
            get { return m_dtDueDate; }
            set { m_dtDueDate = value; }
        }
        /// <summary>
        /// End date
        /// </summary>
        public DateTime EndDate
        {
            get { return m_dtEndDate; }
            set { m_dtEndDate = value; }
        }
        /// <summary>
        /// Common start date
        /// </summary>
        public DateTime CommonStart
        {
            get { return m_dtCommonStart; }
            set { m_dtCommonStart = value; }
        }
        /// <summary>
        /// Common end date
        /// </summary>
        public DateTime CommonEnd
        {
            get { return m_dtCommonEnd; }
            set { m_dtCommonEnd = value; }
        }
        /// <summary>
        /// Companies
        /// </summary>
        public string Companies
        {
            get { return m_strCompanies; }
            set { m_strCompanies = value; }
        }
        /// <summary>
        /// Owner of the task
        /// </summary>
        public string Owner
        {
            get { return m_strOwner; }
            set { m_strOwner = value; }
        }
        /// <summary>
        /// True for a team task
        /// </summary>
        public bool TeamTask
        {
            get { return m_blnTeamTask; }
            set { m_blnTeamTask = value; }
        }
        /// <summary>
        /// -1 low, 0 normal, 1 high
        /// </summary>
        public int Priority
        {
            get { return m_intPriority; }
            set { m_intPriority = value; }
        }
        /// <summary>
        /// State of the task
        /// </summary>
        public Status Status
        {
            get { return m_objStatus; }
            set { m_objStatus = value; }
        }
        /// <summary>
        /// How much is done, in percent
        /// </summary>
        public int PercentComplete
        {
            get { return m_intPercentComplete; }
            set { m_intPercentComplete = value; }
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
        /// <summary>
        /// True when the reminder plays a sound
        /// </summary>
        public bool ReminderPlaySound
        {
            get { return m_blnReminderPlaySound; }
            set { m_blnReminderPlaySound = value; }
        }
        /// <summary>
        /// Sound file of the reminder
        /// </summary>
        public string ReminderSoundFile
        {
            get { return m_strReminderSoundFile; }
            set { m_strReminderSoundFile = value; }
        }
        /// <summary>
        /// Time of the reminder
        /// </summary>
        public DateTime ReminderTime
        {
            get { return m_dtReminderTime; }
            set { m_dtReminderTime = value; }
        }
        /// <summary>
        /// True for a recurring task
        /// </summary>
        public bool IsRecurring
        {
            get { return m_blnIsRecurring; }
            set { m_blnIsRecurring = value; }
        }
        /// <summary>
        /// The recurrence
        /// </summary>
        public Recurrence ObjectRecurrence
        {
            get { return m_objObjectRecurrence; }
            set { m_objObjectRecurrence = value; }
        }

        #endregion
    }
}
