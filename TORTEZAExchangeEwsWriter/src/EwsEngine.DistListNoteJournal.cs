/*
 * Converts the engine's own distribution-list, note and journal items into Independentsoft
 * Exchange objects, and supplies helpers for task recurrence months, week-day tokens, server time
 * zones and RTF-to-HTML conversion. Each converter fills a new Exchange object field by field,
 * passing text through the shared regEx with either replacement or an empty string. A body comes
 * from HTML, or from RTF through three fallbacks, or from plain text. Every converter and most
 * helpers catch all exceptions, log them through m_objLogFile and return whatever was built so
 * far, so callers may get a partly filled object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Independentsoft.Exchange;
using TORTEZA.MessagingHelper;
using TORTEZA.SysMessagingItems;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Itenso.Rtf;
using System.Text.RegularExpressions;
using DayOfWeek = Independentsoft.Exchange.DayOfWeek;
namespace TORTEZA.ExchangeEwsWriter
{
    partial class EwsEngine
    {
         /// <summary>
         /// Maps the task's yearly recurrence month onto the Exchange Month enum. p_month comes
         /// back unchanged when MonthOfYearEnum matches no case, so the caller's value acts as the
         /// fallback. ObjectRecurrence and YearlyRecurrence are read without null checks, and
         /// nothing here catches the resulting exception.
         /// </summary>
         [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
         static Month setMonthForTask(TaskItem p_sysTaskItem, Month p_month)
         {
             switch (p_sysTaskItem.ObjectRecurrence.YearlyRecurrence.MonthOfYearEnum)
             {
                 case Months.APR: p_month = Month.April; break;
                 case Months.AUG: p_month = Month.August; break;
                 case Months.DEC: p_month = Month.December; break;
                 case Months.FEB: p_month = Month.February; break;
                 case Months.JAN: p_month = Month.January; break;
                 case Months.JUL: p_month = Month.July; break;
                 case Months.JUN: p_month = Month.June; break;
                 case Months.MAR: p_month = Month.March; break;
                 case Months.MAY: p_month = Month.May; break;
                 case Months.NOV: p_month = Month.November; break;
                 case Months.OCT: p_month = Month.October; break;
                 case Months.SEP: p_month = Month.September; break;
             }
             return p_month;
         }

        /// <summary>
        /// Turns a ';'-separated list of day tokens into Exchange DayOfWeek values. Tokens are
        /// digits 0 (Sunday) to 6 (Saturday), 8 for every day, or English day names. Weekly
        /// patterns may collapse into one summary value. Other patterns map each token separately
        /// and may carry a prefix before a '.'.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]      
         private IList<DayOfWeek> getWeekDays(string p_WeekDays,TORTEZA.SysMessagingItems.Recurrence p_recurrence)
         {
             IList<DayOfWeek> list = new List<DayOfWeek>();
             try
             {
                 string[] wkDays = new string[] { ";" };
                 // Empty entries are dropped, so "1;;3;" yields the two tokens "1" and "3" and
                 // counts as size 2 in the checks below.
                 string[] occurDays = p_WeekDays.Split(wkDays, StringSplitOptions.RemoveEmptyEntries);
                 if (occurDays != null)
                 {
                     int size = occurDays.Length;
                     // For weekly patterns, 7 tokens collapse to Day, 5 without Sunday (0) and
                     // Saturday (6) to Weekday, and 0 with 6 to WeekendDay.
                     if (p_recurrence.m_RecurrencePattern == RecType.REC_TYPE_WEEKLY)
                     {
                         // Example: a weekly pattern with "1;2;3;4;5" has five tokens and no "0"
                         // or "6", so the result is the single value Weekday rather than five
                         // separate days.
                         if (size == 7) { list.Add(DayOfWeek.Day); return list; }
                         else if (size == 5 && Array.IndexOf(occurDays, "0") == -1 && Array.IndexOf(occurDays, "6") == -1) { list.Add(DayOfWeek.Weekday); return list; }
                         else if (size == 2 && Array.IndexOf(occurDays, "0") != -1 && Array.IndexOf(occurDays, "6") != -1) { list.Add(DayOfWeek.WeekendDay); return list; }
                     }
                     else
                     {
                         for (int loop = 0; loop < size; loop++)
                         {
                             // Only the text after the first '.' is kept. For example "x.Friday"
                             // becomes "Friday", and a token such as "1.2.3" becomes "2.3", which
                             // matches no case.
                             string strDay = occurDays[loop];
                             if(strDay.Contains("."))
                                 strDay = strDay.Substring(strDay.IndexOf(".")+1);
                             // Tokens that match no case are silently skipped, so the list can be
                             // shorter than the token count or even empty.
                             switch (strDay)
                             {
                                 case "1":
                                 case "Monday": list.Add(DayOfWeek.Monday); break;
                                 case "2":
                                 case "Tuesday": list.Add(DayOfWeek.Tuesday); break;
                                 case "3":
                                 case "Wednesday": list.Add(DayOfWeek.Wednesday); break;
                                 case "4":
                                 case "Thursday": list.Add(DayOfWeek.Thursday); break;
                                 case "5":
                                 case "Friday": list.Add(DayOfWeek.Friday); break;
                                 case "6":
                                 case "Saturday": list.Add(DayOfWeek.Saturday); break;
                                 case "0":
                                 case "Sunday": list.Add(DayOfWeek.Sunday); break;
                                 case "8":
                                 case "AllDay": list.Add(DayOfWeek.Day); break;
                                 // "WeekendDays" is recognised only on this non-weekly path. A
                                 // weekly token with that text matches nothing below.
                                 case "WeekendDays": list.Add(DayOfWeek.WeekendDay); break;
                             }
                         }
                         return list;
                     }
                     // Only weekly patterns that did not collapse above reach this point. These
                     // tokens are not stripped of a '.' prefix.
                     if (occurDays.Length == 5 && Array.IndexOf(occurDays, "0") == -1 && Array.IndexOf(occurDays, "6") == -1) { list.Add(DayOfWeek.Weekday); }
                     else if (occurDays.Length == 2 && Array.IndexOf(occurDays, "0") != -1 && Array.IndexOf(occurDays, "6") != -1) { list.Add(DayOfWeek.WeekendDay); }
                     else
                     {
                         // A weekly pattern such as "1;3;5" ends here and yields Monday, Wednesday
                         // and Friday, one entry per recognised token.
                         for (int loop = 0; loop < size; loop++)
                         {
                             switch (occurDays[loop])
                             {
                                 case "1":
                                 case "Monday": list.Add(DayOfWeek.Monday); break;
                                 case "2":
                                 case "Tuesday": list.Add(DayOfWeek.Tuesday); break;
                                 case "3":
                                 case "Wednesday": list.Add(DayOfWeek.Wednesday); break;
                                 case "4":
                                 case "Thursday": list.Add(DayOfWeek.Thursday); break;
                                 case "5":
                                 case "Friday": list.Add(DayOfWeek.Friday); break;
                                 case "6":
                                 case "Saturday": list.Add(DayOfWeek.Saturday); break;
                                 case "0":
                                 case "Sunday": list.Add(DayOfWeek.Sunday); break;
                                 case "8":
                                 case "AllDay": list.Add(DayOfWeek.Day); break;
                             }
                         }
                     }
                 }
             }
             catch (Exception Ex)
             {
                 // A null p_WeekDays or p_recurrence throws inside the try and ends here, so the
                 // caller gets an empty list or one cut short rather than an exception.
                 m_objLogFile.LogError("EwsEngine","getWeekDays","ConvertToICS  -> getBodyData() : " + Ex.Message);
                 m_objLogFile.LogError("EwsEngine", "getWeekDays", " Stack Strace : " + Ex.StackTrace);
             }
             return list;
         }

         /// <summary>
         /// Looks up an Exchange server time zone by display name. The cleaned name is matched as a
         /// substring against each definition the server returns, and the first match is returned.
         /// The call is retried up to three times when it throws, and the method returns null when
         /// nothing matches or every attempt fails.
         /// </summary>
         [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
         TimeZoneDefinition GetTimeZone(Service service, String name)
         {
             // name must not be null, because this cleanup runs before any try block.
             name = regEx.Replace(name, replacement);
             name = name.Trim();
             // Any name containing "Greenwich" is searched as "London" instead.
             if (name.Contains("Greenwich")) name = "London";
             try
             {
                 int tryCount = 0;
                 // tryCount grows only in the catch, so a successful call leaves the loop through
                 // the return or the break below.
                 while (tryCount < 3)
                 {
                     try
                     {
                         GetServerTimeZonesResponse response = service.GetServerTimeZones();

                         foreach (TimeZoneDefinition timeZoneDefinition in response.TimeZoneDefinitions)
                         {
                             m_objLogFile.LogDebug("EwsEngine Time zone : " + timeZoneDefinition.Name);
                             // string.Contains is an ordinal, case-sensitive match, and the
                             // server's order decides which definition wins. For example "London"
                             // returns the first definition whose Name holds "London".
                             if (timeZoneDefinition.Name.Contains(name))
                             {
                                 return timeZoneDefinition;
                             }
                         }
                         // The server answered but no definition matched. The loop ends without
                         // retrying and null is returned.
                         break;
                     }
                     catch (Exception ex)
                     {
                         // After the third failure the loop exits and null is returned. Each
                         // failure makes a fresh GetServerTimeZones call.
                         tryCount++;
                         m_objLogFile.LogError("EwsEngine", "GetTimeZone", ex.Message);
                     }
                 }
             }
             catch (Exception)
             {
             }
             return null;
         }
        /// <summary>
        /// Converts RTF text to HTML with the Itenso RTF converter. p_Exception is set to true only
        /// when parsing or conversion throws, and then the result is null. A successful conversion
        /// can still return an empty string, which callers check separately.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]       
         internal string ConvertRtfToHtml(string RtfScript, out bool p_Exception)
         {
             p_Exception = false;
             IRtfDocument rtfDoc = null;
             Itenso.Rtf.Converter.Html.RtfHtmlConvertSettings settings = null;
             Itenso.Rtf.Converter.Html.RtfHtmlConverter converter = null;
             string p_doc = null;
             try
             {
                 if (!String.IsNullOrEmpty(RtfScript))
                 {
                     // NUL characters are stripped before parsing. A null or empty input skips
                     // this and goes straight to BuildDoc.
                     RtfScript = RtfScript.Replace("\0", "");
                 }

                 rtfDoc = Itenso.Rtf.Support.RtfInterpreterTool.BuildDoc(RtfScript);
                 settings = new Itenso.Rtf.Converter.Html.RtfHtmlConvertSettings();
                 // Scope All asks the converter for a complete HTML document, not just a fragment.
                 settings.ConvertScope = Itenso.Rtf.Converter.Html.RtfHtmlConvertScope.All;
                 converter = new Itenso.Rtf.Converter.Html.RtfHtmlConverter(rtfDoc, settings);
                 p_doc = converter.Convert();
             }
             catch (Exception Ex)
             {
                 // The error flag tells callers to fall back to another way of reading the RTF,
                 // and p_doc stays null here.
                 p_Exception = true;
                m_objLogFile.LogError("EwsEngine->","ConvertRtfToHtml :: ", Ex.Message);
                m_objLogFile.LogError("EwsEngine", "ConvertRtfToHtml", " Stack Strace : " + Ex.StackTrace);
             }
             finally
             {
                 rtfDoc = null;
                 settings = null;
                 converter = null;
                 RtfScript = null;
             }
            return p_doc;
         }
        /// <summary>
        /// Builds an Exchange DistributionList from the engine's list item. It copies the name,
        /// body, subject, members and categories. An exception at any step is logged and the partly
        /// filled list is still returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private Independentsoft.Exchange.DistributionList convertDistListItemToEwsContactGroup(DistListItem p_sysDistListItem)
        {
            Independentsoft.Exchange.DistributionList distList = new Independentsoft.Exchange.DistributionList();
            try
            {
                // The display name uses replacement, while the body, subject, members and
                // categories further down use an empty string with the same regEx.
                if (p_sysDistListItem.DLName != null && p_sysDistListItem.DLName != "")
                    distList.DisplayName = regEx.Replace(p_sysDistListItem.DLName,replacement);

                // Body precedence is HTML, then RTF, then plain Body. Only the first non-empty
                // source is used.
                if (p_sysDistListItem.HTMLBody != null && p_sysDistListItem.HTMLBody != "")
                    distList.Body = new Independentsoft.Exchange.Body(p_sysDistListItem.HTMLBody, BodyType.Html);
                else if (p_sysDistListItem.RTFBody != null && p_sysDistListItem.RTFBody != "")
                {
                    bool rtfContainsError = false;
                    MailManipulator mailObj = new MailManipulator();
                    // The RTF fallback chain starts with MailManipulator. Only when it gives null
                    // or empty text is the Itenso converter tried, and an empty result from that
                    // also counts as an error.
                    string htmlContent = mailObj.Convert_RTF_to_HTML(p_sysDistListItem.RTFBody);
                    if (string.IsNullOrEmpty(htmlContent))
                    { rtfContainsError = false; htmlContent = ConvertRtfToHtml(p_sysDistListItem.RTFBody, out rtfContainsError); if (string.IsNullOrEmpty(htmlContent)) rtfContainsError = true; }
                    // When MailManipulator produced content, rtfContainsError stays false and that
                    // content is used directly.
                    if (!rtfContainsError && !string.IsNullOrEmpty(htmlContent))
                        distList.Body = new Independentsoft.Exchange.Body(htmlContent, BodyType.Html);
                    else
                    {
                        // Last resort: a RichTextBox extracts the plain text from the RTF, sent
                        // as plain text. An invalid RTF throws here and lands in the outer catch.
                        using RichTextBox textBox = new RichTextBox();
                        textBox.Rtf = p_sysDistListItem.RTFBody;
                        distList.Body = new Independentsoft.Exchange.Body(textBox.Text);
                    }
                }
                else
                {
                    if (p_sysDistListItem.Body != null && p_sysDistListItem.Body != "")
                    {
                        // The plain body passes through regEx with an empty replacement and has no
                        // HTML type, so it is sent as plain text.
                        distList.Body = new Independentsoft.Exchange.Body(regEx.Replace(p_sysDistListItem.Body,""));
                    }

                }
                if (p_sysDistListItem.Subject != null && p_sysDistListItem.Subject != "")
                {
                    distList.Subject = regEx.Replace(p_sysDistListItem.Subject,"");
                }
                if (p_sysDistListItem.Members != null)
                {
                    foreach (DistListEntry member in p_sysDistListItem.Members)
                    {
                        DistributionListMember listMember = null;
                        // A member needs both a name and an address to keep its own data. If
                        // either is missing, a placeholder mailbox with no name is added instead,
                        // so the member count is kept.
                        if (!string.IsNullOrEmpty(member.Name) && !string.IsNullOrEmpty(member.EmailID))
                        {
                            // The pattern is anchored at both ends with \A and \Z and ignores
                            // case. An address that fails leaves listMember null, so that member
                            // is logged and left out.
                            bool valid = Regex.IsMatch(member.EmailID, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
                            if (valid)
                                listMember = new DistributionListMember(new Mailbox(regEx.Replace(member.EmailID,""), regEx.Replace(member.Name,"")));
                            else
                                m_objLogFile.LogError("EwsEngine", "convertDistListItemToEwsContactGroup", "Member email address not valid : " + member.EmailID);
                        }
                        else
                            listMember = new DistributionListMember(new Mailbox("default@default.com"));
                        // Only invalid addresses reach this point with null. Members with one or
                        // both fields missing were already given the placeholder.
                        if(listMember != null)
                            distList.Members.Add(listMember);
                    }
                }
                if (p_sysDistListItem.Categories != null)
                {
                    // Categories may be separated by commas or semicolons, so "Work, Home;VIP"
                    // gives three trimmed categories.
                    char[] delimiterChars = { ',', ';' };
                    string[] categories = p_sysDistListItem.Categories.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string category in categories)
                    {
                        if (!String.IsNullOrEmpty(category))
                        {
                            string newString = category.Trim();
                            distList.Categories.Add(regEx.Replace(newString,""));
                        }
                    }
                }
             }
            catch (Exception Ex)
            {
                // Logging here does not undo earlier assignments. Members and categories added
                // before the failure stay on the returned list.
                m_objLogFile.LogError("EwsEngine", "convertDistListItemToEwsContactGroup", Ex.Message);
                m_objLogFile.LogError("EwsEngine", "convertDistListItemToEwsContactGroup", Ex.StackTrace);
            }
            return distList;
        }
        /// <summary>
        /// Builds an Exchange Note from the engine's note item. It covers body, subject,
        /// importance, categories, colour and a follow-up flag. Any exception is logged and the
        /// partly built note is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private Independentsoft.Exchange.Note convertNoteItemToEwsNotes(NoteItem p_sysNoteItem)
        {
            Independentsoft.Exchange.Note note = new Independentsoft.Exchange.Note();
            Independentsoft.Exchange.Flag flag = new Independentsoft.Exchange.Flag();
            try
            {
                // Unlike the other converters, the plain body is set first and each later
                // non-empty source replaces it.
                if (p_sysNoteItem.Body != null && p_sysNoteItem.Body != "")
                    note.Body = new Independentsoft.Exchange.Body(regEx.Replace(p_sysNoteItem.Body,""));
                if (p_sysNoteItem.HTMLBody != null && p_sysNoteItem.HTMLBody != "")
                    note.Body = new Independentsoft.Exchange.Body(regEx.Replace(p_sysNoteItem.HTMLBody, ""), BodyType.Html);

                    // This check runs whatever happened above, so a non-empty RTF body replaces an
                    // HTML or plain body set earlier. It uses the same three-step fallback as the
                    // distribution list.
                    if (p_sysNoteItem.RTFBody != null && p_sysNoteItem.RTFBody != "")
                    {
                        bool rtfContainsError = false;
                        MailManipulator mailObj = new MailManipulator();
                        string htmlContent = mailObj.Convert_RTF_to_HTML(p_sysNoteItem.RTFBody);
                        if (string.IsNullOrEmpty(htmlContent))
                        { rtfContainsError = false; htmlContent = ConvertRtfToHtml(p_sysNoteItem.RTFBody, out rtfContainsError); if (string.IsNullOrEmpty(htmlContent)) rtfContainsError = true; }
                        if (!rtfContainsError && !string.IsNullOrEmpty(htmlContent))
                            note.Body = new Independentsoft.Exchange.Body(htmlContent, BodyType.Html);
                        else
                        {
                            using RichTextBox textBox = new RichTextBox();
                            textBox.Rtf = p_sysNoteItem.RTFBody; 
                            note.Body = new Independentsoft.Exchange.Body(textBox.Text);
                        }
                    }
                if (p_sysNoteItem.Subject != null && p_sysNoteItem.Subject != "")
                {
                    if (p_sysNoteItem.Subject.Contains("\0"))
                        note.Subject = p_sysNoteItem.Subject.Replace("\0", "");
                    note.Subject = regEx.Replace(p_sysNoteItem.Subject,"");
                }
                // Only -1, 0 and 1 set an importance. -2 and any other value leave the Note's
                // default untouched.
                switch (p_sysNoteItem.Importance)
                {
                    case -2: break;
                    case 0: note.Importance 
                        = Independentsoft.Exchange.Importance.Normal; break;
                    case -1: note.Importance = Independentsoft.Exchange.Importance.Low; break;
                    case 1: note.Importance = Independentsoft.Exchange.Importance.High; break;
                }
                if (p_sysNoteItem.Categories != null)
                {
                    // Notes split categories on ';' only, so "A,B" stays one category here. Blank
                    // entries are removed after trimming.
                    string[] categories = p_sysNoteItem.Categories.Split(';');
                    foreach (string category in categories)
                    {
                        string newString = category.Trim();
                        if (newString != "")
                        {
                            note.Categories.Add(regEx.Replace(newString,""));
                        }
                    }                   
                }
                // Values 3 and 5 both map to White. Any value outside 0 to 5 leaves the colour
                // unset.
                switch (p_sysNoteItem.Color)
                {
                    case 0: note.Color = NoteColor.Blue; break;
                    case 1: note.Color = NoteColor.Green; break;
                    case 2: note.Color = NoteColor.Pink; break;
                    case 3: note.Color = NoteColor.White; break;
                    case 4: note.Color = NoteColor.Yellow; break;
                    case 5: 
                        note.Color = NoteColor.White; break;
                }

                // Status 1 maps to Complete and 2 to FlaggedForAction. Any other positive value
                // gives Default, and zero or negative leaves the status unset.
                if (p_sysNoteItem.FlagStatus > 0)
                {
                    switch (p_sysNoteItem.FlagStatus)
                    {
                        case 1: flag.Status = Independentsoft.Exchange.FlagStatus.Complete; break;
                        case 2: flag.Status = Independentsoft.Exchange.FlagStatus.FlaggedForAction; break;
                        default: flag.Status = Independentsoft.Exchange.FlagStatus.Default; break;
                    }
                }

                // DateTime.MinValue marks "no due date", so only a later value is copied.
                if (p_sysNoteItem.FlagDueBy > DateTime.MinValue)
                    flag.DueDate = p_sysNoteItem.FlagDueBy;
                // The flag is attached only when a status or a due date was set. A note with
                // neither gets no Flag object at all.
                if (p_sysNoteItem.FlagStatus > 0 || p_sysNoteItem.FlagDueBy > DateTime.MinValue)
                    note.Flag = flag;
                }
            catch (Exception Ex)
            {
                m_objLogFile.LogError("EwsEngine", "convertNoteItemToEwsNotes", Ex.Message);
                m_objLogFile.LogError("EwsEngine", "convertNoteItemToEwsNotes", Ex.StackTrace);
            }
            return note;

        }
        /// <summary>
        /// Builds an Exchange Journal from the engine's journal item. It copies the body, type,
        /// companies, subject, timing, privacy, reminder, flag, type description, contacts and
        /// categories. Any exception is logged and the partly built journal is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private Independentsoft.Exchange.Journal convertJournalItemToEwsJournal(JournalItem p_sysJournalItem)
        {
            Independentsoft.Exchange.Journal journal = new Independentsoft.Exchange.Journal();
            Independentsoft.Exchange.Flag flag = new Independentsoft.Exchange.Flag();

            try
            {
            // The body uses the same precedence as the distribution list: HTML, then RTF through
            // the fallback chain, then the regEx-cleaned plain body.
            if (p_sysJournalItem.HTMLBody != null && p_sysJournalItem.HTMLBody != "")
                    journal.Body = new Independentsoft.Exchange.Body(p_sysJournalItem.HTMLBody, BodyType.Html);

                else if (p_sysJournalItem.RTFBody != null && p_sysJournalItem.RTFBody != "")
                {
                    bool rtfContainsError = false;
                    MailManipulator mailObj = new MailManipulator();
                    string htmlContent = mailObj.Convert_RTF_to_HTML(p_sysJournalItem.RTFBody);
                    if (string.IsNullOrEmpty(htmlContent))
                    { rtfContainsError = false; htmlContent = ConvertRtfToHtml(p_sysJournalItem.RTFBody, out rtfContainsError); if (string.IsNullOrEmpty(htmlContent)) rtfContainsError = true; }
                    if (!rtfContainsError && !string.IsNullOrEmpty(htmlContent))
                        journal.Body = new Independentsoft.Exchange.Body(htmlContent, BodyType.Html);
                    else
                    {
                        using RichTextBox textBox = new RichTextBox();
                        textBox.Rtf = p_sysJournalItem.RTFBody;
                        journal.Body = new Independentsoft.Exchange.Body(textBox.Text);
                    }
                }

                else
                {
                    if (p_sysJournalItem.Body != null && p_sysJournalItem.Body != "")
                    {
                        journal.Body = new Independentsoft.Exchange.Body(regEx.Replace(p_sysJournalItem.Body,""));
                    }
                       
                }
                // Type is assigned again further down with the same value, and the last assignment
                // also fills TypeDescription.
                if (p_sysJournalItem.Type != null && p_sysJournalItem.Type != "")
                    journal.Type = regEx.Replace(p_sysJournalItem.Type,replacement);

                if (p_sysJournalItem.Companies != null && p_sysJournalItem.Companies != "")
                {
                    // Companies split on ':', empty entries dropped. For example "A Ltd::B" gives
                    // "A Ltd" and "B".
                    string[] companies = p_sysJournalItem.Companies.Split(new Char[] {':'}, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string company in companies)
                    {
                        journal.Companies.Add(regEx.Replace(company,replacement));
                    }
                }

                if (p_sysJournalItem.Subject != null && p_sysJournalItem.Subject != "")
                {
                    journal.Subject = p_sysJournalItem.Subject;
                    journal.Subject = regEx.Replace(journal.Subject,replacement);
                }
                    
                // A duration of zero is copied too. Only negative values are skipped.
                if (p_sysJournalItem.Duration >= 0)
                    journal.Duration = p_sysJournalItem.Duration; 

                if(p_sysJournalItem.Start > DateTime.MinValue)
                    journal.StartTime = p_sysJournalItem.Start;
                // When no end time is given, the end is derived from the start. For example a
                // start of 10:00 with Duration 45 gives an end of 10:45.
                if (p_sysJournalItem.End > DateTime.MinValue)
                    journal.EndTime = p_sysJournalItem.End;
                else
                {
                    journal.EndTime = journal.StartTime.AddMinutes(p_sysJournalItem.Duration);
                }
                // IsPrivate is always written, so a non-private source explicitly clears it.
                if (p_sysJournalItem.Private == true)
                    journal.IsPrivate = true;
                else
                    journal.IsPrivate = false;
                // ReminderIsSet is written only when a reminder exists. The minutes are copied
                // only when greater than zero, so a zero lead time keeps the library's default.
                if (p_sysJournalItem.ReminderSet == true)
                {
                    journal.ReminderIsSet = true;
                    if (p_sysJournalItem.ReminderMinutesBeforeStart > 0)
                        journal.ReminderMinutesBeforeStart = p_sysJournalItem.ReminderMinutesBeforeStart;
                }
                // Same flag mapping as for notes: 1 gives Complete, 2 gives FlaggedForAction, any
                // other positive value gives Default.
                if (p_sysJournalItem.FlagStatus > 0)
                {
                    switch (p_sysJournalItem.FlagStatus)
                    {
                        case 1: flag.Status = Independentsoft.Exchange.FlagStatus.Complete; break;
                        case 2: flag.Status = Independentsoft.Exchange.FlagStatus.FlaggedForAction; break;
                        default: flag.Status = Independentsoft.Exchange.FlagStatus.Default; break;
                    }
                }

                if (p_sysJournalItem.FlagDueBy > DateTime.MinValue)
                    flag.DueDate = p_sysJournalItem.FlagDueBy;
                // As with notes, a Flag is attached only when a positive status or a real due date
                // exists.
                if (p_sysJournalItem.FlagStatus > 0 || p_sysJournalItem.FlagDueBy > DateTime.MinValue)
                    journal.Flag = flag;

                if (p_sysJournalItem.Type != null && p_sysJournalItem.Type != "")
                    journal.Type = regEx.Replace(p_sysJournalItem.Type,replacement);

                if (p_sysJournalItem.TypeDescription != null && p_sysJournalItem.TypeDescription != "")
                    journal.TypeDescription = p_sysJournalItem.TypeDescription;

                // Contacts is added as one entry only when it holds no ';'. A list such as "A;B"
                // is not added at all.
                if (p_sysJournalItem.Contacts != null && !p_sysJournalItem.Contacts.Contains(";"))
                    journal.Contacts.Add(p_sysJournalItem.Contacts);

                // Without its own TypeDescription, the journal takes Type as its description.
                if (p_sysJournalItem.Type != null && p_sysJournalItem.Type != "")
                {
                    journal.Type = regEx.Replace(p_sysJournalItem.Type,replacement);
                    journal.TypeDescription = journal.TypeDescription ?? journal.Type;
                }

                // Journal categories split on ',' or ';', are trimmed, and pass through regEx with
                // replacement, unlike the empty-string cleanup used for distribution lists.
                if (p_sysJournalItem.Categories != null)
                {
                    char[] delimiterChars = { ',', ';' };
                    string[] categories = p_sysJournalItem.Categories.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string category in categories)
                    {
                        if (!String.IsNullOrEmpty(category))
                        {
                            string newString = category.Trim();
                            if (newString != "")
                            {
                                newString = regEx.Replace(newString,replacement);
                                journal.Categories.Add(newString);
                            }

                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Fields assigned before the failure, such as body or times, remain on the journal
                // that is returned below.
                m_objLogFile.LogError("EwsEngine", "convertJournalItemToEwsJournal", Ex.Message);
                m_objLogFile.LogError("EwsEngine", "convertJournalItemToEwsJournal", Ex.StackTrace);
            }
            return journal;
        }
    }
}
