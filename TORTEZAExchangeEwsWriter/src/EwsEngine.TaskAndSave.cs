/*
 * Turns a source task item into an Exchange task with its recurrence, and writes items and their
 * attachments to a mailbox through the shared service object m_services. convertTaskItemToEwsTask
 * copies fields one at a time and calls setRecurrenceForTask when the source repeats. Both methods
 * log any exception and return whatever they had built up to that point. saveItem creates an item
 * in the target folder, with retries and fallbacks, then passes the new item id to addAttachments.
 * addAttachments uploads file attachments and hands embedded ones to addEmbededAttachment.
 * saveItem and addAttachments share the m_RetryCount field, which decides whether a busy-server
 * error in addAttachments leads to a second pass.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Independentsoft.Exchange;
using TORTEZA.SysMessagingItems;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Globalization;
using TORTEZA.MessagingHelper;
namespace TORTEZA.ExchangeEwsWriter
{
    partial class EwsEngine
    {
        /// <summary>
        /// Builds a new Exchange Task from the source task. A field is copied only when it carries
        /// a value: a date other than DateTime.MinValue, a non-empty string, or a positive count.
        /// Unset source fields therefore leave the library defaults in place. If an exception stops
        /// the copying, it is logged with its message and stack trace, and the task filled so far
        /// is still returned rather than null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Task convertTaskItemToEwsTask(TORTEZA.SysMessagingItems.TaskItem p_sysTaskItem)
        {
            Task task = new Task();
            TaskRecurrence rec = new TaskRecurrence();
            try
            {

                // DateTime.MinValue is the "not set" marker for every source date this method
                // reads.
                if (p_sysTaskItem.CommonEnd != DateTime.MinValue) task.CommonEndDate = p_sysTaskItem.CommonEnd;
                if (p_sysTaskItem.CommonStart != DateTime.MinValue) task.CommonStartDate = p_sysTaskItem.CommonStart;
                if (p_sysTaskItem.Companies != null && p_sysTaskItem.Companies != "")
                {
                    // The company string is cleaned with the shared regEx and replacement fields
                    // and added as one entry. Unlike categories, it is not split on separators.
                    task.Companies.Add(regEx.Replace(p_sysTaskItem.Companies, replacement));
                }
                // Only one body is used, in this order: the HTML body as is, then the RTF body
                // converted to HTML, then the plain body.
                if (p_sysTaskItem.HTMLBody != null && p_sysTaskItem.HTMLBody != "") task.Body = new Body(p_sysTaskItem.HTMLBody, BodyType.HTML);
                else if (p_sysTaskItem.RTFBody != null && p_sysTaskItem.RTFBody != "")
                {
                    bool exception = false;
                    MailManipulator objMailManipulator = new MailManipulator();
                    // MailManipulator is tried first. Only when it returns nothing is
                    // ConvertRtfToHtml tried, which reports failure through its out flag. An empty
                    // result from that second converter also counts as failure.
                    string Html = objMailManipulator.Convert_RTF_to_HTML(p_sysTaskItem.RTFBody);
                    if (string.IsNullOrEmpty(Html))
                    {
                        exception = false;
                        Html = ConvertRtfToHtml(p_sysTaskItem.RTFBody, out exception);
                        if (string.IsNullOrEmpty(Html)) exception = true;
                    }
                    // HTML from either converter becomes an HTML body. When neither produced any,
                    // the RTF is reduced to plain text with a RichTextBox instead.
                    if (!exception && !string.IsNullOrEmpty(Html)) task.Body = new Body(Html, BodyType.HTML);
                    else
                    {
                        using RichTextBox rtbox = new RichTextBox();
                        // Assigning Rtf makes the control parse the RTF, so Text then yields the
                        // plain text. The control is disposed when this else block ends, through
                        // the using declaration.
                        rtbox.Rtf = p_sysTaskItem.RTFBody;
                        string sInvalidCharacters = m_strInvalidCharacters;
                        // Each character in m_strInvalidCharacters becomes a space. Setting Text
                        // again on each pass re-reads the control. The result is sent as plain
                        // text.
                        foreach (char invalidCharacter in sInvalidCharacters)
                        {
                            rtbox.Text = rtbox.Text.Replace(invalidCharacter, ' ');
                        }
                        task.Body = new Body(rtbox.Text);
                    }
                }
                else
                {
                    // In the plain body, each regEx match is removed (replaced with an empty
                    // string). Elsewhere in this method matches are replaced with the replacement
                    // field.
                    if (p_sysTaskItem.Body != null && p_sysTaskItem.Body != "") task.Body = new Body(regEx.Replace(p_sysTaskItem.Body, ""));
                }
                // The team-task flag, like the reminder flags below, is always written as true or
                // false, even when the source leaves it at its default.
                if (p_sysTaskItem.TeamTask) task.IsTeamTask = true;
                else task.IsTeamTask = false;
                // Importance uses a 0/1/2 scale. For example, 0 gives Low, 1 Normal and 2 High.
                // Any other value above -2, such as -1 or 3, gives Importance.None. A value of -2
                // or lower leaves the task's importance untouched.
                if (p_sysTaskItem.Importance > -2)
                {

                    switch (p_sysTaskItem.Importance)
                    {
                        case 0:
                            task.Importance = Importance.Low;
                            break;
                        case 1:
                            task.Importance = Importance.Normal;
                            break;
                        case 2:
                            task.Importance = Importance.High;
                            break;
                        default:
                            task.Importance = Importance.None;
                            break;
                    }

                }
                // Priority uses a different scale from importance: -1 is Low, 0 is Normal and 1 is
                // High. Any other value, such as 2, leaves the task's priority unset.
                if (p_sysTaskItem.Priority == -1)
                    task.Priority = Priority.Low;
                else if (p_sysTaskItem.Priority == 1)
                    task.Priority = Priority.High;
                else if (p_sysTaskItem.Priority == 0)
                    task.Priority = Priority.Normal;
                // The owner is set inside its own try, so an exception here is swallowed and the
                // rest of the fields are still copied.
                try
                {
                    task.Owner = p_sysTaskItem.Owner;
                }
                catch (Exception Ex)
                {

                }
                // Each of the five source statuses maps to one Exchange status;
                // WaitingOnSomeoneElse becomes WaitingForOthers. Any other status value leaves the
                // task's status at its default.
                switch (p_sysTaskItem.Status)
                {
                    case Status.Deferred:
                        task.Status = TaskStatus.Deferred;
                        break;
                    case Status.WaitingOnSomeoneElse:
                        task.Status = TaskStatus.WaitingForOthers;
                        break;
                    case Status.InProgress:
                        task.Status = TaskStatus.InProgress;
                        break;
                    case Status.NotStarted:
                        task.Status = TaskStatus.NotStarted;
                        break;
                    case Status.Completed:
                        task.Status = TaskStatus.Completed;
                        break;
                }
                if (p_sysTaskItem.ReminderPlaySound) task.ReminderPlaySound = true;
                else task.ReminderPlaySound = false;
                // The sound file name is copied only when it is non-empty, so an empty one keeps
                // the library default.
                if (p_sysTaskItem.ReminderSoundFile != null && p_sysTaskItem.ReminderSoundFile != "") task.ReminderSoundFile = p_sysTaskItem.ReminderSoundFile;
                if (p_sysTaskItem.ReminderSet) task.ReminderIsSet = true;
                else task.ReminderIsSet = false;
                // Zero or a negative number of minutes is treated as unset and not copied.
                if (p_sysTaskItem.ReminderMinutesBeforeStart > 0) task.ReminderMinutesBeforeStart = p_sysTaskItem.ReminderMinutesBeforeStart;
                // A set reminder time is written twice. It goes once as the MAPI property
                // PR_CAL_REMINDER_NEXT_TIME, converted to UTC, and once as ReminderTime.
                // ToUniversalTime treats a DateTime of Unspecified kind as local time.
                if (p_sysTaskItem.ReminderTime != DateTime.MinValue)
                {
                    task.ExtendedProperties.Add(new Independentsoft.Exchange.ExtendedProperty(Independentsoft.Exchange.MapiPropertyTag.PR_CAL_REMINDER_NEXT_TIME, p_sysTaskItem.ReminderTime.ToUniversalTime()));

                    task.ReminderTime = p_sysTaskItem.ReminderTime;

                }
                if (p_sysTaskItem.Subject != null && p_sysTaskItem.Subject != "")
                {
                    string strSubject = p_sysTaskItem.Subject;
                    strSubject = regEx.Replace(strSubject, replacement);
                    // When there are NULs, trailing ones are also trimmed from the cleaned subject.
                    if (p_sysTaskItem.Subject.Contains("\0"))
                    {
                        {
                            // Only trailing NULs are trimmed. NULs inside the subject stay unless
                            // regEx already replaced them. The Contains test runs on the raw
                            // subject, not on the cleaned one.
                            char[] trimChar = { '\0' };
                            task.Subject = strSubject.TrimEnd(trimChar);

                        }
                    }
                    else
                        task.Subject = strSubject;
                }
                // The due date is copied first, because the start-date test on the next line
                // compares against task.DueDate.
                if (p_sysTaskItem.DueDate > DateTime.MinValue) task.DueDate = p_sysTaskItem.DueDate;
                // The start date is copied only when it is set and differs from the due date.
                if (p_sysTaskItem.StartDate > DateTime.MinValue && p_sysTaskItem.StartDate != task.DueDate) task.StartDate = p_sysTaskItem.StartDate;
                // When the source has an end date and its start differs from the task's due date,
                // CommonEndDate is overwritten with the due date. This replaces any value copied
                // from CommonEnd at the top of the method.
                if (p_sysTaskItem.EndDate > DateTime.MinValue && p_sysTaskItem.StartDate != task.DueDate) { task.CommonEndDate = task.DueDate; }


                // A recurrence is attached only when the item is marked recurring and has a
                // recurrence object. Otherwise task.Recurrence stays unset, and the empty
                // TaskRecurrence created above is not used.
                if (p_sysTaskItem.IsRecurring)
                {
                    if (p_sysTaskItem.ObjectRecurrence != null)
                    {
                        rec = setRecurrenceForTask(p_sysTaskItem);
                        task.Recurrence = rec;
                    }
                }
                // Categories are split on commas and semicolons, trimmed, and empty pieces are
                // dropped. For example, "Red; Blue,,Green" yields Red, Blue and Green. Duplicates
                // are kept, so "Red,Red" adds Red twice.
                if (p_sysTaskItem.Categories != null)
                {
                    char[] splitChar = { ',', ';' };
                    string[] category = p_sysTaskItem.Categories.Split(splitChar);
                    foreach (string strCategory in category)
                    {
                        string strCat = strCategory.Trim();
                        if (strCat != "")
                        {
                            strCat = regEx.Replace(strCat, replacement);
                            task.Categories.Add(strCat);
                        }
                    }
                }
                // Zero percent is treated as unset and leaves the task's default.
                if (p_sysTaskItem.PercentComplete > 0) task.PercentComplete = p_sysTaskItem.PercentComplete;
            }
            catch (Exception Ex)
            {
                // Message and stack trace are logged separately. The method then returns the
                // partly filled task.
                m_objLogFile.LogError("EwsEngine", "convertTaskItemToEwsTask", Ex.Message);
                m_objLogFile.LogError("EwsEngine", "convertTaskItemToEwsTask", Ex.StackTrace);
            }
            return task;
        }
        /// <summary>
        /// Picks a pattern and a range from the source recurrence according to m_RecurrencePattern.
        /// A type other than daily, weekly, monthly or yearly leaves both unset. A failure partway
        /// through is logged and the partial object is returned, which can leave Pattern set and
        /// Range null; int.Parse on bad day text can cause this.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private TaskRecurrence setRecurrenceForTask(TORTEZA.SysMessagingItems.TaskItem p_sysTaskItem)
        {
            TaskRecurrence rec = new TaskRecurrence();
            // These defaults take effect only where a helper does not replace them. The current
            // month value is passed into setMonthForTask.
            Month month = Month.January;
            DayOfWeekIndex weekdayindex = DayOfWeekIndex.First;
            IList<Independentsoft.Exchange.DayOfWeek> dayofweek = null;
            try
            {
                switch (p_sysTaskItem.ObjectRecurrence.m_RecurrencePattern)
                {
                    case RecType.REC_TYPE_DAILY:
                        // Daily range: with NoEndDate set, a positive Occurrence gives a numbered
                        // range, otherwise a range with no end. For example, NoEndDate with
                        // Occurrence 5 gives NumberedRecurrenceRange(start, 5). EndAfter gives a
                        // numbered range without checking the count. Otherwise an end-date range
                        // is built only when RecurrenceEndDate is set.
                        rec.Pattern = new DailyRecurrencePattern(p_sysTaskItem.ObjectRecurrence.DailyRecurrence.Interval);
                        if (p_sysTaskItem.ObjectRecurrence.DailyRecurrence.NoEndDate)
                        {
                            if (p_sysTaskItem.ObjectRecurrence.DailyRecurrence.Occurrence > 0)
                            {
                                rec.Range = new NumberedRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate, p_sysTaskItem.ObjectRecurrence.DailyRecurrence.Occurrence);
                            }
                            else rec.Range = new NoEndRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate);
                        }
                        else if (p_sysTaskItem.ObjectRecurrence.DailyRecurrence.EndAfter)
                            rec.Range = new NumberedRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate, p_sysTaskItem.ObjectRecurrence.DailyRecurrence.Occurrence);
                        else
                        {
                            // With no end date, Range stays unset for a daily recurrence.
                            if (p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate > DateTime.MinValue) rec.Range = new EndDateRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate, p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate);
                        }
                        break;
                    case RecType.REC_TYPE_WEEKLY:
                        // getWeekDays turns the source weekday string into the list of Exchange
                        // weekdays that the weekly pattern needs.
                        dayofweek = getWeekDays(p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.WeekDays, p_sysTaskItem.ObjectRecurrence);
                        rec.Pattern = new WeeklyRecurrencePattern(p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.Interval, dayofweek);
                        // Weekly range differs from daily in two ways. EndAfter with Occurrence 0
                        // leaves Range unset. Also, the end date falls back in order: an explicit
                        // end date that is not before the start, then a due date after the start,
                        // then no end. For example, with no end date and the due date three weeks
                        // after the start, the range ends on the due date.
                        if (p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.NoEndDate)
                        {
                            if (p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.Occurrence > 0)
                            {
                                rec.Range = new NumberedRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate, p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.Occurrence);
                            }
                            else rec.Range = new NoEndRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate);
                        }
                        else if (p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.EndAfter)
                        {
                            if (p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.Occurrence > 0)
                            {
                                rec.Range = new NumberedRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate, p_sysTaskItem.ObjectRecurrence.WeeklyRecurrence.Occurrence);
                            }
                        }
                        else
                        {
                            if (p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate > DateTime.MinValue && p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate <= p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate)
                                rec.Range = new EndDateRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate, p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate);
                            else if (p_sysTaskItem.DueDate > DateTime.MinValue && p_sysTaskItem.DueDate > p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate)
                                rec.Range = new EndDateRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate, p_sysTaskItem.DueDate);
                            else
                                rec.Range = new NoEndRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate);
                        }
                        break;
                    case RecType.REC_TYPE_MONTHLY:
                        // With RecSubType SUB_TYPE_ONE the pattern is absolute: the interval plus
                        // a day number parsed from the DayOfMonth text. Non-numeric text throws,
                        // and the catch below returns rec without a pattern.
                        if (p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.RecSubType == RecSubType.SUB_TYPE_ONE)
                        {
                            rec.Pattern = new AbsoluteMonthlyRecurrencePattern(p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Interval, int.Parse(p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.DayOfMonth));
                        }
                        else
                        {
                            // A Week_Day containing "." holds week/day number pairs. For example,
                            // "2.3;2.5" is split on ";" into "2.3" and "2.5", giving weekdays
                            // "3;5" and week index 2. "2.3" alone is split on "." into "2" and
                            // "3". The first piece has no dot and index 0, so it is skipped,
                            // leaving weekdays "3" and week index 2.
                            if (p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Week_Day.Contains("."))
                            {
                                string[] str = null;
                                if (p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Week_Day.Contains(".") && p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Week_Day.Contains(";"))
                                    str = p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Week_Day.Split(';');
                                else if (p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Week_Day.Contains(";"))
                                    str = p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Week_Day.Split(';');
                                else
                                {
                                    if (p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Week_Day.Contains("."))
                                        str = p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Week_Day.Split('.');
                                }
                                string strWeekDays = "";
                                int index = 0;
                                foreach (string strValue in str)
                                {
                                    string[] strWeek = null;
                                    if (strValue.Contains("."))
                                    {
                                        strWeek = strValue.Split('.');
                                        strWeekDays = strWeekDays + ";" + strWeek[1];
                                    }
                                    else
                                    {
                                        // A piece without a dot is taken as a plain weekday,
                                        // except the first one. When the string was split on ".",
                                        // that first piece is the week number. For example,
                                        // "2.3;5" gives weekdays "3;5".
                                        if (index != 0) strWeekDays = strWeekDays + ";" + strValue;
                                    }
                                    index++;
                                }
                                // Removes the leading ";" that the concatenation above always
                                // starts with.
                                strWeekDays = strWeekDays.Trim(';');
                                // The week index comes only from the first number of the first
                                // piece. A later pair with a different week number does not change
                                // it.
                                weekdayindex = getDayOfWeek((Weeks)int.Parse(str[0].Split('.')[0]));
                                dayofweek = getWeekDays(strWeekDays, p_sysTaskItem.ObjectRecurrence);
                            }
                            else
                            {
                                // Without ".", the whole Week_Day string goes to getWeekDays and
                                // the week index comes from the separate Week field.
                                dayofweek = getWeekDays(p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Week_Day, p_sysTaskItem.ObjectRecurrence);
                                weekdayindex = getDayOfWeek((Weeks)p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Week);
                            }
                            rec.Pattern = new RelativeMonthlyRecurrencePattern(p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Interval, dayofweek, weekdayindex);
                        }
                        // Monthly range follows the daily rules. NoEndDate chooses a numbered or
                        // no-end range by Occurrence. EndAfter gives a numbered range. Otherwise
                        // an end date is used only when it is set, and Range is left unset if it
                        // is not.
                        if (p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.NoEndDate)
                        {
                            if (p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Occurrence > 0)
                            {
                                rec.Range = new NumberedRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate, p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Occurrence);
                            }
                            else rec.Range = new NoEndRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate);
                        }
                        else
                        {
                            if (p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.EndAfter)
                            {
                                rec.Range = new NumberedRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate, p_sysTaskItem.ObjectRecurrence.MonthlyRecurrence.Occurrence);
                            }
                            else if (p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate > DateTime.MinValue)
                                rec.Range = new EndDateRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate, p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate);
                        }
                        break;
                    case RecType.REC_TYPE_YEARLY:
                        // Yearly patterns take no interval. The absolute form needs a month and a
                        // parsed day number. The relative form takes the weekday enum, as text
                        // through getWeekDays, and the week enum through getDayOfWeek.
                        if (p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.RecSubType == RecSubType.SUB_TYPE_ONE)
                        {
                            month = setMonthForTask(p_sysTaskItem, month);
                            rec.Pattern = new AbsoluteYearlyRecurrencePattern(month, int.Parse(p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.DayOfMonth));
                        }
                        else
                        {
                            month = setMonthForTask(p_sysTaskItem, month);
                            dayofweek = getWeekDays(p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.WeekDaysEnum.ToString(), p_sysTaskItem.ObjectRecurrence);
                            weekdayindex = getDayOfWeek(p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.WeekEnum);
                            rec.Pattern = new RelativeYearlyRecurrencePattern(month, dayofweek, weekdayindex);
                        }
                        // Yearly range has no EndAfter branch. When NoEndDate is false, only a set
                        // end date produces a range, and Occurrence is ignored.
                        if (p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.NoEndDate)
                        {
                            if (p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.Occurrence > 0)
                            {
                                rec.Range = new NumberedRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate, p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.Occurrence);
                            }
                            else rec.Range = new NoEndRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate);
                        }
                        else
                        {
                            if (p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate > DateTime.MinValue)
                                rec.Range = new EndDateRecurrenceRange(p_sysTaskItem.ObjectRecurrence.RecurrenceStartDate, p_sysTaskItem.ObjectRecurrence.RecurrenceEndDate);
                        }
                        break;
                }

            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError("EwsEngine", "setRecurrenceForTask", Ex.Message);
                m_objLogFile.LogError("EwsEngine", "setRecurrenceForTask", Ex.StackTrace);
            }
            // May carry a pattern without a range when no branch above set one.
            return rec;
        }

         /// <summary>
         /// Saves one item into the target folder and then its attachments. It returns true when
         /// the item was created and, where attachments exist, every file attachment was uploaded.
         /// </summary>
         [MethodImpl(MethodImplOptions.NoInlining)]
        private bool saveItem(Independentsoft.Exchange.Item genericItem, Independentsoft.Exchange.FolderId p_currentFolderId, TORTEZA.SysMessagingItems.GenericMessageItem f_genMsgItem, Boolean p_bLoadEml)
        {
            
                // Later checks of ItemId.Id tell whether any create call returned an id.
                // Attachments are uploaded only against such an id.
                Independentsoft.Exchange.ItemId ItemId = new ItemId();
                Independentsoft.Exchange.Response response = null;
                bool blnSaveStatus = false;
                try
                {
                    //Mention the no.of retries of Mail Save
                    for (int RetryCount = 0; RetryCount < 3; )
                    {
                        // The pass counter advances only in the catch blocks, so a successful
                        // first create exits at once and each failed pass uses up one of three. An
                        // inner retry that succeeds still loops back, and the check below then
                        // exits without creating again.
                        try
                        {
                            // Without this exit, an item already saved by a busy-server retry or a
                            // folder fallback would be created a second time on the next pass.
                            if (blnSaveStatus && RetryCount > 0)
                            {
                                break;
                            }
                            ItemId = m_services.CreateItem(genericItem, p_currentFolderId);
                            blnSaveStatus = true;
                            break;
                        }
                        catch (Independentsoft.Exchange.ServiceRequestException svcReqExp)
                        {
                            RetryCount++;
                            m_objLogFile.LogError("EwsEngine", "Save Item", genericItem.Subject);
                            // Busy-server error: wait 60 seconds, then create once more in the
                            // target folder. If that also fails, its own exception is not logged.
                            // The fault string and request body of the first error are logged
                            // instead, and the loop takes another pass.
                            if (svcReqExp.Message.Contains("The server cannot service this request right now. Try again later."))
                            {
                                Thread.Sleep(60000);
                                try
                                {
                                    ItemId = m_services.CreateItem(genericItem, p_currentFolderId);
                                    blnSaveStatus = true;
                                    m_objLogFile.LogError("EwsEngine", "Save Item", "=====SUCESS");

                                }
                                catch (Exception Exp)
                                {
                                    m_objLogFile.LogError("EwsEngine", "Save Item", svcReqExp.FaultString);
                                    m_objLogFile.LogError("EwsEngine", "Save Item", svcReqExp.RequestBody);
                                }
                            }
                            else
                            {
                                // Schema-validation errors are only logged. The next pass sends
                                // the same unchanged item again.
                                if (svcReqExp.Message.Contains("The request failed schema validation"))
                                {
                                    m_objLogFile.LogError("EwsEngine", "Save Item", "Service Exception : ");

                                    m_objLogFile.LogError("EwsEngine", "Save Item", svcReqExp.FaultString);
                                }
                                else {
                                    // Any other service error: create the item in the mailbox's
                                    // standard folder for its type, then move it into the target
                                    // folder. The id from the move response replaces the create
                                    // id, so the attachments later go to the item in the target
                                    // folder.
                                    m_objLogFile.LogError("EwsEngine", "Save Item", svcReqExp.Message);
                                    try
                                    {
                                        // Matching is on the full type name. A type not listed
                                        // here, such as a mail message, skips the fallback. ItemId
                                        // then keeps its earlier value, and the Id check below
                                        // decides the result.
                                        switch (genericItem.GetType().ToString())
                                        {
                                            case "Independentsoft.Exchange.Task":

                                                ItemId = m_services.CreateItem(genericItem, Independentsoft.Exchange.StandardFolder.Tasks);
                                                response = m_services.MoveItem(ItemId, p_currentFolderId);
                                                ItemId = ((Independentsoft.Exchange.ItemInfoResponse)response).Items[0].ItemId;
                                                break;
                                            case "Independentsoft.Exchange.Contact":
                                            case "Independentsoft.Exchange.DistributionList":
                                                ItemId = m_services.CreateItem(genericItem, Independentsoft.Exchange.StandardFolder.Contacts);
                                                response = m_services.MoveItem(ItemId, p_currentFolderId);
                                                ItemId = ((Independentsoft.Exchange.ItemInfoResponse)response).Items[0].ItemId;
                                                break;                                 
                                            case "Independentsoft.Exchange.Journal":
                                                ItemId = m_services.CreateItem(genericItem, Independentsoft.Exchange.StandardFolder.Journal);
                                                response = m_services.MoveItem(ItemId, p_currentFolderId);
                                                ItemId = ((Independentsoft.Exchange.ItemInfoResponse)response).Items[0].ItemId;
                                                break;
                                            case "Independentsoft.Exchange.Notes":
                                                ItemId = m_services.CreateItem(genericItem, Independentsoft.Exchange.StandardFolder.Notes);
                                                response = m_services.MoveItem(ItemId, p_currentFolderId);
                                                ItemId = ((Independentsoft.Exchange.ItemInfoResponse)response).Items[0].ItemId;
                                                break;
                                            case "Independentsoft.Exchange.Appointment":
                                                try
                                                {
                                                    ItemId = m_services.CreateItem(genericItem, Independentsoft.Exchange.StandardFolder.Calendar);

                                                }
                                                catch (Exception ecalEx)
                                                {
                                                    // If the calendar create throws, the appointment is
                                                    // sent once more without MeetingTimeZone. This
                                                    // changes the caller's object, genericItem.
                                                    Independentsoft.Exchange.Appointment appntItem = (Independentsoft.Exchange.Appointment)genericItem;
                                                    appntItem.MeetingTimeZone = null;
                                                    ItemId = m_services.CreateItem(appntItem, Independentsoft.Exchange.StandardFolder.Calendar);
                                                }

                                                // The move is attempted only when one of the
                                                // calendar create calls returned an id.
                                                if (ItemId != null)
                                                {
                                                    response = m_services.MoveItem(ItemId, p_currentFolderId);
                                                    ItemId = ((Independentsoft.Exchange.ItemInfoResponse)response).Items[0].ItemId;
                                                }

                                                break;

                                        }

                                        // This pass counts as saved when the moved item carries an
                                        // id. The logged text marks that the fallback worked.
                                        if (ItemId.Id != null)
                                        {
                                            blnSaveStatus = true;
                                            m_objLogFile.LogError("Success in second try", "", "");
                                        }

                                    }
                                    catch (Exception Ex)
                                    {
                                        // Any failure in the fallback, including the create, move
                                        // or cast, marks this pass as failed. The loop then
                                        // continues.
                                        blnSaveStatus = false;
                                        m_objLogFile.LogError("EwsEngine", "Save Item", Ex.Message);


                                    }
                                }
                            }

                        }
                        catch (Exception svcReqExp)
                        {
                            // Errors other than service exceptions use up a pass and are logged.
                            // The same create is retried at once, with no wait.
                            RetryCount++;
                            m_objLogFile.LogError("EwsEngine", "Save Item", genericItem.Subject);
                            m_objLogFile.LogError("EwsEngine", "Save Item", "Failed Item :" + svcReqExp.Message);
                        }
                    }
                    
                    // Attachments are uploaded only when the source has an attachment list, some
                    // create returned an id, and p_bLoadEml is false. In every other case the
                    // create result alone is returned.
                    if (f_genMsgItem.Attachments != null && ItemId.Id != null && p_bLoadEml == false)
                    {
                        // Resetting the shared counter to 1 allows addAttachments one full rerun
                        // after a busy-server error.
                        m_RetryCount = 1;
                        // The item counts as saved only when every file attachment was uploaded.
                        blnSaveStatus = addAttachments(f_genMsgItem, ItemId);
                    }
                }
                catch (Exception Ex)
                {
                    // An exception that escapes the loop or the attachment pass returns false,
                    // even if the item was already created.
                    blnSaveStatus = false;
                    m_objLogFile.LogError("EwsEngine", "Save Item", Ex.Message);
                    m_objLogFile.LogError("EwsEngine", "Save Item", Ex.StackTrace);
                    return blnSaveStatus;
                }
                finally
                {
                    if (response != null) response = null;
                }
            
 
            return blnSaveStatus;
        }
        /// <summary>
        /// Uploads each attachment of the source item to the saved item. A failure in one file
        /// attachment is logged and the loop moves on to the next; false when any failed.
        /// Embedded items go to addEmbededAttachment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool addAttachments(TORTEZA.SysMessagingItems.GenericMessageItem f_genMsgItem, Independentsoft.Exchange.ItemId f_ItemId)
        {
            // Starts as true. An empty list, or one holding only embedded or empty attachments,
            // therefore returns true.
            bool blnAdded = true;
            Independentsoft.Exchange.FileAttachment fileAttachment = null;

            try
            {
                foreach (TORTEZA.SysMessagingItems.Attachment item in f_genMsgItem.Attachments)
                {
                    string fileName = item.FileName;
                    // Non-embedded attachments are uploaded here as file attachments. Embedded
                    // ones take the else branch.
                    if (item != null && !item.IsEmbeded)
                    {
                        try
                        {
                            // An attachment without content is skipped.
                            if (item.AsArray != null)
                                fileAttachment = new Independentsoft.Exchange.FileAttachment(item.AsArray, fileName);
                            else continue;
                           // The contact-photo flag is set only when the server version is neither
                           // Exchange2007_SP1 nor Exchange2010. For those two versions the photo
                           // is uploaded as an ordinary file.
                           if (item.AttachmentContactPhoto && (m_services.RequestServerVersion != Independentsoft.Exchange.RequestServerVersion.Exchange2007_SP1 && m_services.RequestServerVersion != Independentsoft.Exchange.RequestServerVersion.Exchange2010))
                             fileAttachment.IsContactPhoto = true;
                            // A content id is copied only when non-empty, so HTML bodies can
                            // reference the attachment inline through cid: links.
                            if (item.ContentID != null && item.ContentID != "")
                            fileAttachment.ContentId = item.ContentID;

                            // Each file is created as its own attachment on the saved item,
                            // identified by f_ItemId.
                            AttachmentId attachmentId = m_services.CreateAttachment(fileAttachment, f_ItemId);
                        }
                        catch (Exception Ex)
                        {
                            // One failed file marks the result false, but the loop goes on to the
                            // next attachment.
                            blnAdded = false;
                            m_objLogFile.LogError("EwsEngine", "AddAttachments", Ex.Message);
                            m_objLogFile.LogError("EwsEngine", "AddAttachments", Ex.StackTrace);

                        }
                    }
                    else
                    {
                        // The shared counter is reset before each embedded attachment. The outcome
                        // of addEmbededAttachment does not change blnAdded.
                        m_RetryCount = 1;
                        addEmbededAttachment(f_ItemId, item, null);
                    }
                }
            }
            catch (Exception Ex)
            {
                // Reached when something outside the per-file try throws, such as the
                // embedded-attachment call or the enumeration itself. The remaining attachments
                // are then not processed.
                blnAdded = false;
                m_objLogFile.LogError("EwsEngine", "AddAttachments", Ex.Message);
                m_objLogFile.LogError("EwsEngine", "AddAttachments", Ex.StackTrace);
                // On a busy-server error, wait 60 seconds. Rerun the whole method only if the
                // counter is still 1, raising it to 2 first. The rerun starts again from the first
                // attachment, so files added before the failure are uploaded again.
                if (Ex.Message.Contains("The server cannot service this request right now. Try again later."))
                {
                    //Sleeps the current execution of the Thread 60 seconds
                    Thread.Sleep(60000);
                    //Only one retry
                    if (m_RetryCount == 1)
                    {
                        try
                        {
                            m_RetryCount++;
                            m_objLogFile.LogError("EwsEngine", "AddAttachments", "==========TRYING AGAIN=========");
                            // The rerun's result replaces the false set above. Anything it throws
                            // is swallowed, and blnAdded then stays false.
                            blnAdded = addAttachments(f_genMsgItem, f_ItemId);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            // False when any file attachment or the outer pass failed and no rerun succeeded.
            return blnAdded;
        }
    }
}
