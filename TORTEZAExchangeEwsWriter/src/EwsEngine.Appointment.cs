/*
 * Turns a messaging-layer AppointmentItem into an Independentsoft Exchange Appointment for EWS.
 * convertCalenderItemToEwsCalender copies the body, subject, location, reminder, times, time
 * zones, status codes, categories, flag and attendees. For recurring items it calls
 * setRecurrenceForAppointment, which builds a pattern and a range with help from getDayOfWeek,
 * setMonthForAppointment and the class's getWeekDays. Free text is passed through the class's
 * regEx with its replacement string before it is stored. Both builders catch every exception, log
 * the message and stack trace through m_objLogFile, and return whatever they had filled in so far;
 * the monthly relative case also writes the shared m_days and m_repeatAppintment fields.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

using Independentsoft.Exchange;
using DayOfWeek = Independentsoft.Exchange.DayOfWeek;
using Recurrence = Independentsoft.Exchange.Recurrence;

using System.Windows.Forms;

using TORTEZA.SysMessagingItems;
using Logger;
using TORTEZA.MessagingHelper;
using System.Runtime.CompilerServices;


namespace TORTEZA.ExchangeEwsWriter
{
    partial class EwsEngine
    {
        #region Private Methods

        /// <summary>
        /// Builds a new Appointment field by field from the source item and returns it even when a
        /// step throws, so a failure part way through yields a partly filled appointment rather
        /// than null. Numeric codes from the item are mapped to library enums, and a code outside a
        /// mapped range leaves that property untouched. For all-day events the item's own Start is
        /// rewritten in place, so the caller sees the changed value afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Appointment convertCalenderItemToEwsCalender(AppointmentItem p_sysAppointmentItem)
        {
            Appointment appt = new Appointment();

            Recurrence appointmentRecurrence = new Recurrence();
            Flag flag = new Flag();
            
            Attendee attendee = null;

            try
            {
                appt.IsAllDayEvent = p_sysAppointmentItem.AllDayEvent;

                // Body precedence is HTML, then RTF, then plain text; only the first non-empty
                // source is used, and the others are ignored even if present.
                if (p_sysAppointmentItem.HTMLBody != null && p_sysAppointmentItem.HTMLBody != "" && appt.Body == null)
                    appt.Body = new Independentsoft.Exchange.Body(p_sysAppointmentItem.HTMLBody, BodyType.HTML);
                else
                {
                    if (p_sysAppointmentItem.RTFBody != null && p_sysAppointmentItem.RTFBody != "" && appt.Body == null)
                    {
                        // functionFailed starts false, so a non-empty string from MailManipulator
                        // is used directly without consulting the second converter.
                        bool functionFailed = false;
                        MailManipulator objMailmanipulator = new MailManipulator();
                        // The MailManipulator conversion is tried first. A null result is the only thing
                        // that triggers the second converter; an empty string skips it and goes
                        // straight to the RichTextBox fallback.
                        string strbody = objMailmanipulator.Convert_RTF_to_HTML(p_sysAppointmentItem.RTFBody);
                        if (strbody == null)
                        {
                            functionFailed = false;
                            // ConvertRtfToHtml reports failure through its out flag; an empty or
                            // null result is also treated as failure so that the RichTextBox path
                            // below runs.
                            strbody = ConvertRtfToHtml(p_sysAppointmentItem.RTFBody, out functionFailed);
                            if (string.IsNullOrEmpty(strbody))
                            {
                                functionFailed = true;
                            }
                        }
                        // Either converter's HTML is accepted only when it is non-empty and no
                        // failure was flagged; anything else drops to the plain-text fallback.
                        if ((!functionFailed) && !string.IsNullOrEmpty(strbody))
                            appt.Body = new Independentsoft.Exchange.Body(strbody, BodyType.HTML);
                        else
                        {
                            // Last resort: the RichTextBox parses the RTF and yields its plain
                            // text, sent as plain text.
                            using System.Windows.Forms.RichTextBox objrtf = new RichTextBox();
                            // Assigning Rtf makes the control parse the markup, and Text then
                            // holds only its plain text; this Body is built without a BodyType,
                            // unlike the HTML cases. The using declaration disposes the control at
                            // the end of this block.
                            objrtf.Rtf = p_sysAppointmentItem.RTFBody;
                            appt.Body = new Independentsoft.Exchange.Body(objrtf.Text);
                        }
                        
                    }
                    else
                        if (p_sysAppointmentItem.Body != null && p_sysAppointmentItem.Body != "")
                            appt.Body = new Independentsoft.Exchange.Body(p_sysAppointmentItem.Body);
                }

                // The cleanup runs once on whichever body was chosen, so HTML markup is passed
                // through regEx as well as plain text.
                if (appt.Body != null && !string.IsNullOrEmpty(appt.Body.Text))
                {
                    appt.Body.Text = regEx.Replace(appt.Body.Text, replacement);
                }

                if (p_sysAppointmentItem.Subject != null && p_sysAppointmentItem.Subject != "")
                {
                    //To remove additional space following a special character
                    if (p_sysAppointmentItem.Subject.Contains("\0"))
                        appt.Subject = p_sysAppointmentItem.Subject.TrimEnd('\0');
                    else
                        appt.Subject = p_sysAppointmentItem.Subject;

                    //Replace invalid characters in Subject name with equivalent values
                    appt.Subject = regEx.Replace(appt.Subject, replacement);
                }

                // Location is copied only when non-empty and is cleaned with the same regEx rule
                // as the subject.
                if (p_sysAppointmentItem.Location != null && p_sysAppointmentItem.Location != "")
                {
                    appt.Location = p_sysAppointmentItem.Location;
                    appt.Location = regEx.Replace(appt.Location, replacement);
                }

                // ReminderIsSet is always copied; the detailed reminder fields are copied only
                // when it is true, so a disabled reminder leaves them at the library's defaults.
                appt.ReminderIsSet = p_sysAppointmentItem.ReminderSet;

                if (p_sysAppointmentItem.ReminderSet == true)
                {
                    appt.ReminderMinutesBeforeStart = p_sysAppointmentItem.ReminderMinutesBeforeStart;
                    appt.ReminderOverrideDefault = p_sysAppointmentItem.ReminderOverrideDefault;
                    appt.ReminderPlaySound = p_sysAppointmentItem.ReminderPlaySound;
                    appt.ReminderSoundFile = p_sysAppointmentItem.ReminderSoundFile;
                    // DateTime.MinValue and MaxValue serve as "no value" markers for ReminderTime,
                    // so ReminderDueBy is set only for a real time.
                    if (DateTime.MinValue != p_sysAppointmentItem.ReminderTime && DateTime.MaxValue != p_sysAppointmentItem.ReminderTime)
                        appt.ReminderDueBy = p_sysAppointmentItem.ReminderTime;
                }

                // Strict bounds treat MinValue and MaxValue as unset; an unset start falls back to
                // the current local time.
                if (p_sysAppointmentItem.Start > DateTime.MinValue && p_sysAppointmentItem.Start < DateTime.MaxValue)
                {
                    if (appt.IsAllDayEvent == true)
                    {
                        // Subtracting the hour, minute and second moves the start to midnight of
                        // the same day, e.g. 14:30:15 becomes 00:00:00. The result is written back
                        // into the source item before being copied.
                        TimeSpan timeOfDay = new TimeSpan(p_sysAppointmentItem.Start.Hour, p_sysAppointmentItem.Start.Minute, p_sysAppointmentItem.Start.Second);
                        p_sysAppointmentItem.Start = p_sysAppointmentItem.Start.Subtract(timeOfDay);
                        appt.StartTime = p_sysAppointmentItem.Start;
                    }
                    else appt.StartTime = p_sysAppointmentItem.Start;
                }
                else
                {
                    appt.StartTime = DateTime.Now;
                }

                if (p_sysAppointmentItem.End > DateTime.MinValue && p_sysAppointmentItem.End < DateTime.MaxValue)
                {
                    if (appt.IsAllDayEvent == true)
                    {
                        // For all-day events Date truncates the end to midnight in one step.
                        appt.EndTime = p_sysAppointmentItem.End.Date;
                    }
                    else appt.EndTime = p_sysAppointmentItem.End;
                }
                //Exchange appointments can not support an Appointment without an End time.
                else
                {
                    // The fallback end is the current time, chosen without regard to the StartTime
                    // set above.
                    appt.EndTime = DateTime.Now;
                }

                TimeZoneDefinition timezone_definition = null;

                // A non-empty TimeZone string takes precedence over StartTimeZone; either one
                // being present triggers a GetTimeZone lookup against m_services.
                if (p_sysAppointmentItem.StartTimeZone != null || !string.IsNullOrEmpty(p_sysAppointmentItem.TimeZone))
                {
                    if (string.IsNullOrEmpty(p_sysAppointmentItem.TimeZone))
                        timezone_definition = GetTimeZone(m_services, p_sysAppointmentItem.StartTimeZone);
                    else
                        timezone_definition = GetTimeZone(m_services, p_sysAppointmentItem.TimeZone);
                    appt.StartTimeZone = timezone_definition;
                }
                else
                {
                    // With no zone information at all, UTC is set as MeetingTimeZone, except when
                    // the service targets Exchange2007 or Exchange2007_SP1, where no zone property
                    // is set.
                    if (m_services.RequestServerVersion != RequestServerVersion.Exchange2007 && m_services.RequestServerVersion != RequestServerVersion.Exchange2007_SP1)
                        appt.MeetingTimeZone = new Independentsoft.Exchange.TimeZone(StandardTimeZone.UTC);
                }

                //For Exchange 2010, only one time zone property should be used : either EndTimeZone or MeetingTimeZone
                if (p_sysAppointmentItem.EndTimeZone != null || !string.IsNullOrEmpty(p_sysAppointmentItem.TimeZone))
                {
                    // Same precedence as for the start zone. With a TimeZone string, StartTimeZone
                    // and EndTimeZone each receive the result of a separate lookup of the same
                    // name.
                    if (string.IsNullOrEmpty(p_sysAppointmentItem.TimeZone))
                        timezone_definition = GetTimeZone(m_services, p_sysAppointmentItem.EndTimeZone);
                    else
                        timezone_definition = GetTimeZone(m_services, p_sysAppointmentItem.TimeZone);
                    appt.EndTimeZone = timezone_definition;
                }

                // Code 1 maps to Free, 2 to OutOfOffice, and any other positive code to Busy; zero
                // or a negative code leaves BusyStatus unset.
                if (p_sysAppointmentItem.BusyStatus > 0)
                {
                    switch (p_sysAppointmentItem.BusyStatus)
                    {
                        case 1:
                            appt.BusyStatus = BusyStatus.Free; break;
                        case 2:
                            appt.BusyStatus = BusyStatus.OutOfOffice; break;
                        default:
                            appt.BusyStatus = BusyStatus.Busy; break;
                    }
                }

                // Only codes 0 to 2 are mapped: 0 to Low, 1 to Normal and 2 to High. Any other
                // value leaves Importance unset.
                if (p_sysAppointmentItem.Importance >= 0 && p_sysAppointmentItem.Importance < 3)
                {
                    switch (p_sysAppointmentItem.Importance)
                    {
                        case 2:
                            appt.Importance = Independentsoft.Exchange.Importance.High; break;
                        case 1:
                            appt.Importance = Independentsoft.Exchange.Importance.Normal; break;
                        case 0:
                            appt.Importance = Independentsoft.Exchange.Importance.Low; break;
                        default:
                            appt.Importance = Independentsoft.Exchange.Importance.Normal; break;
                    }
                }

                // Categories may be separated by semicolons or commas; each entry is trimmed and
                // empty entries are dropped, so " Work; ,Travel" yields Work and Travel.
                if (p_sysAppointmentItem.Categories != null)
                {
                    char[] delimiterChars = { ';', ',' };

                    string[] categories = p_sysAppointmentItem.Categories.Split(delimiterChars);
                    foreach (string category in categories)
                    {
                        string categoryValid = category.Trim();
                        if (!string.IsNullOrEmpty(categoryValid))
                        {
                            categoryValid = regEx.Replace(categoryValid, replacement);
                            appt.Categories.Add(categoryValid);
                        }
                    }
                }

                // Codes 0 to 3 map to None, Personal, Private and Confidential in that order; any
                // other value leaves Sensitivity unset.
                switch (p_sysAppointmentItem.Sensitivity)
                {
                    case 0:
                        appt.Sensitivity = Independentsoft.Exchange.Sensitivity.None; break;
                    case 1:
                        appt.Sensitivity = Independentsoft.Exchange.Sensitivity.Personal; break;
                    case 2:
                        appt.Sensitivity = Independentsoft.Exchange.Sensitivity.Private; break;
                    case 3:
                        appt.Sensitivity = Independentsoft.Exchange.Sensitivity.Confidential; break;
                }


                // Only a true value is copied; false leaves the library's default.
                if (p_sysAppointmentItem.ResponseRequested == true)
                    appt.IsResponseRequested = true;

                // The textual RecurrencePattern and the structured Recurrence are set
                // independently, so either can be present without the other.
                if (p_sysAppointmentItem.IsRecurring)
                {
                    if (!string.IsNullOrEmpty(p_sysAppointmentItem.RecurrenceString))
                    {
                        appt.RecurrencePattern = regEx.Replace(p_sysAppointmentItem.RecurrenceString, replacement);
                        // Null characters are removed anywhere in the pattern text, not only at
                        // the end as with Subject.
                        if (appt.RecurrencePattern.Contains("\0"))
                            appt.RecurrencePattern = appt.RecurrencePattern.Replace("\0", "");
                    }
                    if (p_sysAppointmentItem.RecurrenceObject != null)
                    {
                        appointmentRecurrence = setRecurrenceForAppointment(p_sysAppointmentItem);

                        // setRecurrenceForAppointment returns an object even on failure or for an
                        // unhandled pattern type. It is attached only when both Pattern and Range
                        // were filled, so an incomplete rule leaves appt.Recurrence unset.
                        if (appointmentRecurrence.Pattern != null && appointmentRecurrence.Range != null)
                            appt.Recurrence = appointmentRecurrence;
                    }
                }

                // Code 1 maps to Complete, 2 to Flagged, and any other positive code to
                // NotFlagged; the Flag is attached only for positive codes.
                if (p_sysAppointmentItem.FlagStatus > 0)
                {
                    switch (p_sysAppointmentItem.FlagStatus)
                    {
                        case 1:
                            flag.Status = FlagStatus.Complete;
                            break;
                        case 2:
                            flag.Status = FlagStatus.Flagged;
                            break;
                        default:
                            flag.Status = FlagStatus.NotFlagged;
                            break;
                    }
                    appt.Flag = flag;
                }

                // Attendee lists split on semicolons only, and entries are not trimmed: "a;;b"
                // yields two attendees, while "a; b" keeps the leading space on b going into the
                // regEx cleanup.
                if (p_sysAppointmentItem.OptionalAttendees != null)
                {
                    char[] delimiterChars = { ';' };
                    string[] optionalAttendees = p_sysAppointmentItem.OptionalAttendees.Split(delimiterChars);
                    foreach (string optAttendee in optionalAttendees)
                    {
                        if (!string.IsNullOrEmpty(optAttendee))
                        {
                            attendee = new Independentsoft.Exchange.Attendee(regEx.Replace(optAttendee, replacement));
                            appt.OptionalAttendees.Add(attendee);
                        }
                    }

                }
                if (p_sysAppointmentItem.RequiredAttendees != null)
                {
                    char[] delimiterChars = { ';' };
                    string[] requiredAttendees = p_sysAppointmentItem.RequiredAttendees.Split(delimiterChars);
                    foreach (string reqAttendee in requiredAttendees)
                    {
                        if (!string.IsNullOrEmpty(reqAttendee))
                        {
                            attendee = new Independentsoft.Exchange.Attendee(regEx.Replace(reqAttendee, replacement));
                            appt.RequiredAttendees.Add(attendee);
                        }
                    }

                }

                //If "To" is present but Attendees are not, take "To" and consider it the required attendee. If its a Personal Appointment, you'll need an attendee
                if (p_sysAppointmentItem.To != null && appt.RequiredAttendees.Count == 0)
                {
                    // Runs only when no required attendee was added above, which also covers a
                    // RequiredAttendees string made up only of separators; To therefore never
                    // extends an explicit list.
                    char[] delimiterChars = { ';' };
                    string[] to = p_sysAppointmentItem.To.Split(delimiterChars);
                    foreach (string toVal in to)
                    {
                        if (!string.IsNullOrEmpty(toVal))
                        {
                            attendee = new Independentsoft.Exchange.Attendee(regEx.Replace(toVal, replacement));
                            appt.RequiredAttendees.Add(attendee);
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                // On any exception the message and the stack trace are logged as two entries, and
                // the partly built appt is still returned below.
                m_objLogFile.LogError("EwsEngine", "convertCalenderItemToEwsCalender", exc.Message);
                m_objLogFile.LogError("EwsEngine", "convertCalenderItemToEwsCalender", exc.StackTrace);
            }
            finally
            {
                if (attendee != null)
                    attendee = null;
                if (appointmentRecurrence != null)
                    appointmentRecurrence = null;
                if (flag != null)
                    flag = null;
            }
            return appt;
        }

        /// <summary>
        /// Builds an Exchange Recurrence, a pattern plus a range, from the item's RecurrenceObject
        /// according to its pattern type. Each type chooses its range by checking first for no end
        /// date, then for a fixed occurrence count, then for an end date. A type outside the four
        /// handled cases, a parse failure or any other exception leaves Pattern and/or Range null.
        /// Exceptions are logged, and the partial object is returned for the caller to check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Recurrence setRecurrenceForAppointment(AppointmentItem p_sysAppointmentItem)
        {
            Recurrence recurrence = new Recurrence();
            // January and First are the starting values. setMonthForAppointment hands month back
            // unchanged when it matches nothing.
            Month month = Month.January;
            DayOfWeekIndex dayOfWeekIndex = DayOfWeekIndex.First;
            IList<DayOfWeek> days = new List<DayOfWeek>();

            try
            {
                switch (p_sysAppointmentItem.RecurrenceObject.m_RecurrencePattern)
                {
                    // Daily: an interval of zero or less is replaced by 1, so every daily rule
                    // gets a positive interval.
                    case RecType.REC_TYPE_DAILY:
                        //Conditionally set the interval for Daily
                        if (p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.Interval > 0)
                            recurrence.Pattern = new DailyRecurrencePattern(p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.Interval);
                        else recurrence.Pattern = new DailyRecurrencePattern(1);

                        // When NoEndDate is false but the start lies after the end, the end date
                        // cannot be used. A count-based range is set if Occurrence is positive,
                        // e.g. 5 gives five occurrences from the start date; otherwise no range is
                        // set and the caller drops the recurrence.
                        if (p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.NoEndDate || p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate > p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate)
                        {
                            if (p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.NoEndDate)
                            {
                                recurrence.Range = new NoEndRecurrenceRange(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate);
                            }
                            else
                            {
                                if (p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.Occurrence > 0)
                                {
                                    recurrence.Range = new NumberedRecurrenceRange(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate, p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.Occurrence);
                                }
                            }
                        }
                        else if (p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.EndAfter)
                        {
                            // Occurrence is passed as is in this branch, with no positivity check.
                            recurrence.Range = new NumberedRecurrenceRange(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate, p_sysAppointmentItem.RecurrenceObject.DailyRecurrence.Occurrence);
                        }
                        else
                        {
                            // An end date is used only if it is set and not before the start;
                            // otherwise Range stays null.
                            if (p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate > DateTime.MinValue && p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate <= p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate)
                                recurrence.Range = new EndDateRecurrenceRange(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate, p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate);
                        }

                        break;

                    case RecType.REC_TYPE_WEEKLY:
                        // getWeekDays turns the WeekDays text into library day values; the weekly
                        // interval is passed unchanged.
                        IList<DayOfWeek> d_DaysList = getWeekDays(p_sysAppointmentItem.RecurrenceObject.WeeklyRecurrence.WeekDays, p_sysAppointmentItem.RecurrenceObject);
                        recurrence.Pattern = new WeeklyRecurrencePattern(p_sysAppointmentItem.RecurrenceObject.WeeklyRecurrence.Interval, d_DaysList);

                        // Weekly range: no end date first, then a positive occurrence count, then
                        // an end date under the same rule as the daily case.
                        if (p_sysAppointmentItem.RecurrenceObject.WeeklyRecurrence.NoEndDate)
                        {
                            if (p_sysAppointmentItem.RecurrenceObject.WeeklyRecurrence.NoEndDate == true)
                                recurrence.Range = new NoEndRecurrenceRange(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate);
                        }
                        else if (p_sysAppointmentItem.RecurrenceObject.WeeklyRecurrence.EndAfter)
                        {
                            if (p_sysAppointmentItem.RecurrenceObject.WeeklyRecurrence.Occurrence > 0)
                            {
                                recurrence.Range = new NumberedRecurrenceRange(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate, p_sysAppointmentItem.RecurrenceObject.WeeklyRecurrence.Occurrence);
                            }
                        }
                        else
                        {
                            if (p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate > DateTime.MinValue && p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate <= p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate)
                            recurrence.Range = new EndDateRecurrenceRange(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate, p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate);
                        }

                        break;

                    case RecType.REC_TYPE_MONTHLY:

                        // Absolute monthly: DayOfMonth is text, and int.Parse throws on
                        // non-numeric input. That lands in the catch and leaves Pattern null.
                        if (p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.RecSubType == RecSubType.SUB_TYPE_ONE)
                        {
                            recurrence.Pattern = new AbsoluteMonthlyRecurrencePattern(p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Interval, int.Parse(p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.DayOfMonth));
                        }
                        else  //This is msgSubType Two
                        {
                            // Relative monthly with Week_Day given as week.day pairs. With a
                            // semicolon the text splits into pairs, e.g. "2.1;2.3" gives "2.1" and
                            // "2.3"; without one it splits on the dot, e.g. "2.1" gives "2" and
                            // "1".
                            if (p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Week_Day.Contains("."))
                            {
                                string[] weekNWeekDay = null;

                                if (p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Week_Day.Contains(".") && p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Week_Day.Contains(";"))
                                    weekNWeekDay = p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Week_Day.Split(';');
                                else if (p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Week_Day.Contains(";"))
                                    weekNWeekDay = p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Week_Day.Split(';');
                                else if (p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Week_Day.Contains("."))
                                    weekNWeekDay = p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Week_Day.Split('.');

                                // Collects the day part of each entry into a semicolon list. A
                                // pair contributes its second half, and a bare entry is kept
                                // except at index 0, which in the dot-split case is the week
                                // number. So "2.1;2.3" yields ";1;3" and "2.1" yields ";1" before
                                // trimming.
                                string weekdays = "";
                                int i = 0;
                                foreach (string week in weekNWeekDay)
                                {
                                    string[] WeekDayNo = null;

                                    if (week.Contains("."))
                                    {
                                        WeekDayNo = week.Split('.');
                                        weekdays = weekdays + ";" + WeekDayNo[1];
                                    }
                                    else
                                    {
                                        if (i != 0) weekdays = weekdays + ";" + week;
                                    }
                                    i++;
                                }
                                weekdays = weekdays.Trim(';');
                                // The week index comes from the number before the first dot of the
                                // first entry, cast to Weeks and mapped by getDayOfWeek. Every day
                                // in the list shares this one index.
                                dayOfWeekIndex = getDayOfWeek((Weeks)int.Parse(weekNWeekDay[0].Split('.')[0]));
                                // The day list is stored in the m_days field, which is shared
                                // across the class, and then copied into the local list below.
                                m_days = getWeekDays(weekdays, p_sysAppointmentItem.RecurrenceObject);
                            }
                            else
                            {
                                // Without dots, Week_Day is a plain day list and the week comes
                                // from the separate numeric Week field.
                                m_days = getWeekDays(p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Week_Day, p_sysAppointmentItem.RecurrenceObject);
                                dayOfWeekIndex = getDayOfWeek((Weeks)p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Week);
                            }

                            // days is filled from m_days, and m_repeatAppintment becomes true when
                            // at least one day exists. With no days the pattern is still built,
                            // with an empty list.
                            if (m_days.Count > 0)
                            {
                                foreach (DayOfWeek day in m_days)
                                {
                                    days.Add(day);
                                    m_repeatAppintment = true;
                                }
                            }
                            recurrence.Pattern = new RelativeMonthlyRecurrencePattern(p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Interval, days, dayOfWeekIndex);
                        }

                        // Monthly range follows the same order as weekly: no end date, then a
                        // positive occurrence count, then an end date.
                        if (p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.NoEndDate)
                        {
                            if (p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.NoEndDate == true)
                                recurrence.Range = new NoEndRecurrenceRange(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate);
                        }
                        else if (p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.EndAfter)
                        {
                            if (p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Occurrence > 0)
                            {
                                recurrence.Range = new NumberedRecurrenceRange(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate, p_sysAppointmentItem.RecurrenceObject.MonthlyRecurrence.Occurrence);
                            }
                        }
                        else
                        {
                            // Here only the presence of the end date is checked, not its order
                            // against the start.
                            if (p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate > DateTime.MinValue)
                                recurrence.Range = new EndDateRecurrenceRange(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate, p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate);
                        }
                        break;

                    case RecType.REC_TYPE_YEARLY:
                        if (p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.RecSubType == RecSubType.SUB_TYPE_ONE)
                        {
                            // Absolute yearly: the month comes from MonthOfYearEnum, and
                            // DayOfMonth is parsed with int.Parse under the same throw-and-catch
                            // behaviour as the monthly case.
                            month = setMonthForAppointment(p_sysAppointmentItem, month);
                            recurrence.Pattern = new AbsoluteYearlyRecurrencePattern(month, int.Parse(p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.DayOfMonth));
                        }
                        else
                        {
                            month = setMonthForAppointment(p_sysAppointmentItem, month);
                            // WeekDaysEnum is converted to its name text before going to
                            // getWeekDays. d_DaysList, declared in the weekly section, shares the
                            // switch block's scope and is assigned fresh here.
                            d_DaysList = getWeekDays(p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.WeekDaysEnum.ToString(), p_sysAppointmentItem.RecurrenceObject);
                            dayOfWeekIndex = getDayOfWeek(p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.WeekEnum);
                            recurrence.Pattern = new RelativeYearlyRecurrencePattern(month, d_DaysList, dayOfWeekIndex);
                        }

                        // Yearly range checks NoEndDate, EndAfter and EndBy in that order before
                        // the fallback below.
                        if (p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.NoEndDate)
                        {
                            if (p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.NoEndDate == true)
                                recurrence.Range = new NoEndRecurrenceRange(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate);
                        }
                        else if (p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.EndAfter)
                        {
                            if (p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.Occurrence > 0)
                            {
                                recurrence.Range = new NumberedRecurrenceRange(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate, p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.Occurrence);
                            }
                        }
                        else if (p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.EndBy)
                        {
                            if (p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate > DateTime.MinValue)
                                recurrence.Range = new EndDateRecurrenceRange(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate, p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate);
                        }
                        else
                        {
                            // When none of the three flags is set, two set dates give an end-date
                            // range, a start date alone gives an open range, and neither gives an
                            // open range starting now. This fallback therefore always produces a
                            // range.
                            if (p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate != DateTime.MinValue && p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate != DateTime.MinValue)
                            {
                                recurrence.Range = new EndDateRecurrenceRange(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate, p_sysAppointmentItem.RecurrenceObject.RecurrenceEndDate);
                            }
                            else
                            {
                                if (p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate != DateTime.MinValue)
                                    recurrence.Range = new NoEndRecurrenceRange(p_sysAppointmentItem.RecurrenceObject.RecurrenceStartDate);
                                else
                                    recurrence.Range = new NoEndRecurrenceRange(DateTime.Now);
                            }
                        }

                        break;
                }
            }
            catch (Exception exc)
            {
                // Logged like the caller's errors. The recurrence is returned with whatever
                // Pattern and Range were set before the exception.
                m_objLogFile.LogError("EwsEngine", "setRecurrenceForAppointment", exc.Message);
                m_objLogFile.LogError("EwsEngine", "setRecurrenceForAppointment", exc.StackTrace);
            }
            return recurrence;
        }

        /// <summary>
        /// Maps the Weeks enum to the library's DayOfWeekIndex: WEEK_1 to WEEK_4 become First to
        /// Fourth, and WEEK_5 becomes Last. Any other value, including one cast from an
        /// out-of-range number, yields First.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DayOfWeekIndex getDayOfWeek(Weeks weeks)
        {
            DayOfWeekIndex dayOfWeekIndex = DayOfWeekIndex.First;

            switch (weeks)
            {
                case Weeks.WEEK_1:
                    dayOfWeekIndex = DayOfWeekIndex.First;
                    break;

                case Weeks.WEEK_2:
                    dayOfWeekIndex = DayOfWeekIndex.Second;
                    break;

                case Weeks.WEEK_3:
                    dayOfWeekIndex = DayOfWeekIndex.Third;
                    break;

                case Weeks.WEEK_4:
                    dayOfWeekIndex = DayOfWeekIndex.Fourth;
                    break;

                case Weeks.WEEK_5:
                    dayOfWeekIndex = DayOfWeekIndex.Last;
                    break;
            }

            return dayOfWeekIndex;
        }

        /// <summary>
        /// Maps the yearly rule's MonthOfYearEnum to the library's Month. An unmatched value
        /// returns p_month unchanged, which the caller passes in as January. It reads only its
        /// arguments, so it is static.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Month setMonthForAppointment(AppointmentItem p_sysAppointmentItem, Month p_month)
        {
            switch (p_sysAppointmentItem.RecurrenceObject.YearlyRecurrence.MonthOfYearEnum)
            {
                case Months.APR:
                    p_month = Month.April;
                    break;

                case Months.AUG:
                    p_month = Month.August;
                    break;

                case Months.DEC:
                    p_month = Month.December;
                    break;

                case Months.FEB:
                    p_month = Month.February;
                    break;

                case Months.JAN:
                    p_month = Month.January;
                    break;

                case Months.JUL:
                    p_month = Month.July;
                    break;

                case Months.JUN:
                    p_month = Month.June;
                    break;

                case Months.MAR:
                    p_month = Month.March;
                    break;

                case Months.MAY:
                    p_month = Month.May;
                    break;

                case Months.NOV:
                    p_month = Month.November;
                    break;

                case Months.OCT:
                    p_month = Month.October;
                    break;

                case Months.SEP:
                    p_month = Month.September;
                    break;
            }
            return p_month;
        }
        #endregion Private Methods



    }
}
