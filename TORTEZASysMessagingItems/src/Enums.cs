using System;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// Kind of an item, as its message class tells.
    /// </summary>
    public enum IPMClassType
    {
        IPM_Mail,
        IPM_Appointment,
        IPM_Contacts,
        IPM_Task,
        IPM_Journal,
        IPM_Notes,
        IPM_DistributionList,
        IPM_StickyNote,
        IPM_Activity,
        IPM_Post
    }

    /// <summary>
    /// Kind of a folder. Diary holds journal entries, Outbox is the kind given to note folders.
    /// </summary>
    public enum FolderType
    {
        Inbox,
        Outbox,
        Calendar,
        Contacts,
        Distributionlist,
        Diary,
        Task,
        Other
    }

    /// <summary>
    /// How often an item repeats.
    /// </summary>
    public enum RecType
    {
        REC_TYPE_DAILY,
        REC_TYPE_WEEKLY,
        REC_TYPE_MONTHLY,
        REC_TYPE_YEARLY
    }

    /// <summary>
    /// SUB_TYPE_ONE: on a day of the month; SUB_TYPE_TWO: on a weekday of a week of the month.
    /// </summary>
    public enum RecSubType
    {
        SUB_TYPE_ONE,
        SUB_TYPE_TWO
    }

    /// <summary>
    /// Months of the year.
    /// </summary>
    public enum Months
    {
        JAN = 1, FEB, MAR, APR, MAY, JUN, JUL, AUG, SEP, OCT, NOV, DEC
    }

    /// <summary>
    /// Week of the month; WEEK_5 is the last one.
    /// </summary>
    public enum Weeks
    {
        WEEK_1 = 1, WEEK_2, WEEK_3, WEEK_4, WEEK_5
    }

    /// <summary>
    /// Days of the week.
    /// </summary>
    public enum WeekDays
    {
        Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday
    }

    /// <summary>
    /// State of a task.
    /// </summary>
    public enum Status
    {
        NotStarted,
        InProgress,
        Completed,
        WaitingOnSomeoneElse,
        Deferred
    }

    /// <summary>
    /// Values of the item fields that are kept as numbers.
    /// </summary>
    public class Enumerations
    {
        /// <summary>
        /// Values of GenericMessageItem.Sensitivity.
        /// </summary>
        public class MailSensitivity
        {
            public const int Normal = 0;
            public const int Private = 1;
            public const int Personal = 2;
            public const int Confidential = 3;
        }
    }
}
