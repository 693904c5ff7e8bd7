using System;
using System.Collections;
using System.Collections.Generic;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// A calendar item.
    /// </summary>
    [System.Serializable()]
    public class AppointmentItem : GenericMessageItem
    {
        #region Variables

        private string m_strFolderPath;
        private GenericItemID m_objAppointment_ID;
        private bool m_blnAllDayEvent;
        private string m_strLocation;
        private DateTime m_dtStart;
        private DateTime m_dtEnd;
        private string m_strStartTimeZone;
        private string m_strEndTimeZone;
        private string m_strTimeZone;
        private bool m_blnReminderSet;
        private int m_intReminderMinutesBeforeStart;
        private bool m_blnReminderOverrideDefault;
        private bool m_blnReminderPlaySound;
        private string m_strReminderSoundFile;
        private DateTime m_dtReminderTime;
        private int m_intBusyStatus;
        private bool m_blnResponseRequested;
        private string m_strOptionalAttendees;
        private string m_strRequiredAttendees;
        private string m_strTo;
        private bool m_blnIsRecurring;
        private string m_strRecurrenceString;
        private Recurrence m_objRecurrenceObject;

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
        public GenericItemID Appointment_ID
        {
            get { return m_objAppointment_ID; }
            set { m_objAppointment_ID = value; }
        }
        /// <summary>
        /// True for an all-day event
        /// </summary>
        public bool AllDayEvent
        {
            get { return m_blnAllDayEvent; }
            set { m_blnAllDayEvent = value; }
        }
        /// <summary>
        /// Where it takes place
        /// </summary>
        public string Location
        {
            get { return m_strLocation; }
            set { m_strLocation = value; }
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
        /// Name of the start time zone
        /// </summary>
        public string StartTimeZone
        {
            get { return m_strStartTimeZone; }
            set { m_strStartTimeZone = value; }
        }
        /// <summary>
        /// Name of the end time zone
        /// </summary>
        public string EndTimeZone
        {
            get { return m_strEndTimeZone; }
            set { m_strEndTimeZone = value; }
        }
        /// <summary>
        /// Name of the time zone of both ends
        /// </summary>
        public string TimeZone
        {
            get { return m_strTimeZone; }
            set { m_strTimeZone = value; }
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
        /// True when the reminder overrides the default
        /// </summary>
        public bool ReminderOverrideDefault
        {
            get { return m_blnReminderOverrideDefault; }
            set { m_blnReminderOverrideDefault = value; }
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
        /// 1 free, 2 out of office, other positive values busy
        /// </summary>
        public int BusyStatus
        {
            get { return m_intBusyStatus; }
            set { m_intBusyStatus = value; }
        }
        /// <summary>
        /// True when a response is requested
        /// </summary>
        public bool ResponseRequested
        {
            get { return m_blnResponseRequested; }
            set { m_blnResponseRequested = value; }
        }
        /// <summary>
        /// Optional attendees separated by ';'
        /// </summary>
        public string OptionalAttendees
        {
            get { return m_strOptionalAttendees; }
            set { m_strOptionalAttendees = value; }
        }
        /// <summary>
        /// Required attendees separated by ';'
        /// </summary>
        public string RequiredAttendees
        {
            get { return m_strRequiredAttendees; }
            set { m_strRequiredAttendees = value; }
        }
        /// <summary>
        /// Recipients separated by ';'
        /// </summary>
        public string To
        {
            get { return m_strTo; }
            set { m_strTo = value; }
        }
        /// <summary>
        /// True for a recurring item
        /// </summary>
        public bool IsRecurring
        {
            get { return m_blnIsRecurring; }
            set { m_blnIsRecurring = value; }
        }
        /// <summary>
        /// The recurrence as text
        /// </summary>
        public string RecurrenceString
        {
            get { return m_strRecurrenceString; }
            set { m_strRecurrenceString = value; }
        }
        /// <summary>
        /// The recurrence
        /// </summary>
        public Recurrence RecurrenceObject
        {
            get { return m_objRecurrenceObject; }
            set { m_objRecurrenceObject = value; }
        }

        #endregion
    }
}
