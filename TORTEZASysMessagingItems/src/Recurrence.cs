using System;
using System.Collections;
using System.Collections.Generic;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// How an appointment or task repeats.
    /// </summary>
    [System.Serializable()]
    public class Recurrence
    {
        #region Variables

        private DateTime m_dtRecurrenceStartDate;
        private DateTime m_dtRecurrenceEndDate;
        private DailyRecurrence m_objDailyRecurrence;
        private WeeklyRecurrence m_objWeeklyRecurrence;
        private MonthlyRecurrence m_objMonthlyRecurrence;
        private YearlyRecurrence m_objYearlyRecurrence;
        /// <summary>
        /// Daily, weekly, monthly or yearly
        /// </summary>
        public RecType m_RecurrencePattern;

        #endregion

        #region Properties

        /// <summary>
        /// First day
        /// </summary>
        public DateTime RecurrenceStartDate
        {
            get { return m_dtRecurrenceStartDate; }
            set { m_dtRecurrenceStartDate = value; }
        }
        /// <summary>
        /// Last day
        /// </summary>
        public DateTime RecurrenceEndDate
        {
            get { return m_dtRecurrenceEndDate; }
            set { m_dtRecurrenceEndDate = value; }
        }
        /// <summary>
        /// Daily details
        /// </summary>
        public DailyRecurrence DailyRecurrence
        {
            get { return m_objDailyRecurrence; }
            set { m_objDailyRecurrence = value; }
        }
        /// <summary>
        /// Weekly details
        /// </summary>
        public WeeklyRecurrence WeeklyRecurrence
        {
            get { return m_objWeeklyRecurrence; }
            set { m_objWeeklyRecurrence = value; }
        }
        /// <summary>
        /// Monthly details
        /// </summary>
        public MonthlyRecurrence MonthlyRecurrence
        {
            get { return m_objMonthlyRecurrence; }
            set { m_objMonthlyRecurrence = value; }
        }
        /// <summary>
        /// Yearly details
        /// </summary>
        public YearlyRecurrence YearlyRecurrence
        {
            get { return m_objYearlyRecurrence; }
            set { m_objYearlyRecurrence = value; }
        }

        #endregion
    }

    /// <summary>
    /// Details of a daily recurrence; the others add to them.
    /// </summary>
    [System.Serializable()]
    public class DailyRecurrence
    {
        #region Variables

        private int m_intInterval;
        private bool m_blnNoEndDate;
        private bool m_blnEndAfter;
        private int m_intOccurrence;

        #endregion

        #region Properties

        /// <summary>
        /// Every how many days, weeks, months or years
        /// </summary>
        public int Interval
        {
            get { return m_intInterval; }
            set { m_intInterval = value; }
        }
        /// <summary>
        /// True when it never ends
        /// </summary>
        public bool NoEndDate
        {
            get { return m_blnNoEndDate; }
            set { m_blnNoEndDate = value; }
        }
        /// <summary>
        /// True when it ends after Occurrence times
        /// </summary>
        public bool EndAfter
        {
            get { return m_blnEndAfter; }
            set { m_blnEndAfter = value; }
        }
        /// <summary>
        /// How many times it occurs
        /// </summary>
        public int Occurrence
        {
            get { return m_intOccurrence; }
            set { m_intOccurrence = value; }
        }

        #endregion
    }

    /// <summary>
    /// Details of a weekly recurrence.
    /// </summary>
    [System.Serializable()]
    public class WeeklyRecurrence : DailyRecurrence
    {
        #region Variables

        private string m_strWeekDays;

        #endregion

        #region Properties

        /// <summary>
        /// Days separated by ';', 0 Sunday to 6 Saturday or their names
        /// </summary>
        public string WeekDays
        {
            get { return m_strWeekDays; }
            set { m_strWeekDays = value; }
        }

        #endregion
    }

    /// <summary>
    /// Details of a monthly recurrence.
    /// </summary>
    [System.Serializable()]
    public class MonthlyRecurrence : DailyRecurrence
    {
        #region Variables

        private RecSubType m_objRecSubType;
        private string m_strDayOfMonth;
        private int m_intWeek;
        private string m_strWeek_Day;
        private int m_intWeekDaysInNumber;

        #endregion

        #region Properties

        /// <summary>
        /// SUB_TYPE_ONE: a day of the month; SUB_TYPE_TWO: a weekday of a week
        /// </summary>
        public RecSubType RecSubType
        {
            get { return m_objRecSubType; }
            set { m_objRecSubType = value; }
        }
        /// <summary>
        /// Day of the month
        /// </summary>
        public string DayOfMonth
        {
            get { return m_strDayOfMonth; }
            set { m_strDayOfMonth = value; }
        }
        /// <summary>
        /// Week of the month, 1 to 5
        /// </summary>
        public int Week
        {
            get { return m_intWeek; }
            set { m_intWeek = value; }
        }
        /// <summary>
        /// Days, or week.day pairs, separated by ';'
        /// </summary>
        public string Week_Day
        {
            get { return m_strWeek_Day; }
            set { m_strWeek_Day = value; }
        }
        /// <summary>
        /// Day of the week as a number
        /// </summary>
        public int WeekDaysInNumber
        {
            get { return m_intWeekDaysInNumber; }
            set { m_intWeekDaysInNumber = value; }
        }

        #endregion
    }

    /// <summary>
    /// Details of a yearly recurrence.
    /// </summary>
    [System.Serializable()]
    public class YearlyRecurrence : DailyRecurrence
    {
        #region Variables

        private RecSubType m_objRecSubType;
        private bool m_blnEndBy;
        private string m_strDayOfMonth;
        private Months m_objMonthOfYearEnum;
        private WeekDays m_objWeekDaysEnum;
        private Weeks m_objWeekEnum;

        #endregion

        #region Properties

        /// <summary>
        /// SUB_TYPE_ONE: a day of a month; SUB_TYPE_TWO: a weekday of a week of a month
        /// </summary>
        public RecSubType RecSubType
        {
            get { return m_objRecSubType; }
            set { m_objRecSubType = value; }
        }
        /// <summary>
        /// True when it ends on the end date
        /// </summary>
        public bool EndBy
        {
            get { return m_blnEndBy; }
            set { m_blnEndBy = value; }
        }
        /// <summary>
        /// Day of the month
        /// </summary>
        public string DayOfMonth
        {
            get { return m_strDayOfMonth; }
            set { m_strDayOfMonth = value; }
        }
        /// <summary>
        /// Month
        /// </summary>
        public Months MonthOfYearEnum
        {
            get { return m_objMonthOfYearEnum; }
            set { m_objMonthOfYearEnum = value; }
        }
        /// <summary>
        /// Day of the week
        /// </summary>
        public WeekDays WeekDaysEnum
        {
            get { return m_objWeekDaysEnum; }
            set { m_objWeekDaysEnum = value; }
        }
        /// <summary>
        /// Week of the month
        /// </summary>
        public Weeks WeekEnum
        {
            get { return m_objWeekEnum; }
            set { m_objWeekEnum = value; }
        }

        #endregion
    }
}
