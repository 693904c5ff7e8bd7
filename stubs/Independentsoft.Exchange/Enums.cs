// Stand-in for the Independentsoft.Exchange EWS client library together with the Exchange / Office 365
// server it talks to: no network, everything happens in-process on disk under the folder named by the
// environment variable EWS_STORE (see MailboxStore.cs). This file: the enumerations the engine uses.
// Where the engine uses two names for one server value, the names share a value; the first one
// declared is the name written to the item files.

namespace Independentsoft.Exchange
{
    public enum RequestServerVersion { Exchange2007, Exchange2007_SP1, Exchange2010, Exchange2013, Exchange2016 }

    public enum StandardFolder { MsgFolderRoot, Inbox, Drafts, SentItems, DeletedItems, Outbox, JunkEmail, Calendar, Contacts, Tasks, Journal, Notes }

    public enum FolderQueryTraversal { Shallow, Deep }

    /// <summary>MailFolder and NoteFolder are both the mail folder class IPF.Note.</summary>
    public enum FolderClass { MailFolder, NoteFolder, JournalFolder }

    public enum BodyType { HTML, Html = HTML, PlainText }

    public enum Importance { None, Undefined = None, Low, Normal, High }

    public enum Sensitivity { Normal, None = Normal, Personal, Private, Confidential }

    public enum BusyStatus { Free, Busy, OutOfOffice }

    public enum FlagStatus
    {
        NotFlagged, Default = NotFlagged,
        Flagged, FlaggedForAction = Flagged, Marked = Flagged,
        Complete, Completed = Complete
    }

    public enum FlagIcon { None, Purple, Orange, Green, Yellow, Blue, Red }

    public enum MessageFlag { Read, IsRead = Read }

    public enum NoteColor { Blue, Green, Pink, Yellow, White }

    public enum Gender { NotSpecified, Female, Male }

    public enum SelectedMailingAddress { None, Home, Business, Other }

    public enum Priority { Low, Normal, High }

    public enum TaskStatus { NotStarted, InProgress, Completed, WaitingForOthers, Deferred }

    public enum Month { January = 1, February, March, April, May, June, July, August, September, October, November, December }

    /// <summary>Day, Weekday and WeekendDay stand for "every day", "Monday to Friday", "Saturday and Sunday".</summary>
    public enum DayOfWeek { Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Day, Weekday, WeekendDay }

    public enum DayOfWeekIndex { First, Second, Third, Fourth, Last }

    public enum StandardTimeZone { UTC }
}
