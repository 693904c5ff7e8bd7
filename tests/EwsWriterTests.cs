/*
 * Drives the EWS writer end to end against a local mailbox that keeps each item as a *.item.txt
 * file under store.Root, one folder per mailbox address and then per mail folder. Each test builds
 * a Store and gets a logged-on writer, either directly or through store.Writer. It adds items
 * through Store.Add with a Folder made by Store.Folder, then reads the written file back with
 * ItemText or ItemFile and checks the fields. NewMail, Appointment and Recurring build the shared
 * fixtures, all anchored on the fixed Day value, so every expected date or time is derived from
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORTEZA.ExchangeEwsWriter;
using TORTEZA.MessagingHelper;
using TORTEZA.SysMessagingItems;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Log on, folders and every item kind through the EWS writer into the stand-in mailbox.
    /// </summary>
    public class EwsWriterTests
    {
        /// <summary>
        /// Fixed start time for every fixture, so expected times in the item text can be worked out
        /// from it rather than from the clock.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 3, 4, 9, 30, 0);

        /// <summary>
        /// Builds a mail with two To recipients separated by ';', one CC, an HTML body and one
        /// small text attachment. Each mail test can then look for recipients, body text and
        /// attachment in the written item.
        /// </summary>
        private static Mail NewMail(string p_strSubject)
        {
            Mail objMail = new Mail();
            objMail.m_objIPMClassType = IPMClassType.IPM_Mail;
            objMail.Subject = p_strSubject;
            objMail.SenderName = "Ann Lee";
            objMail.SenderEmailAddress = "ann@example.test";
            objMail.To = "bob@example.test;carol@example.test";
            objMail.CC = "dave@example.test";
            objMail.HTMLBody = "<html><body><p>Figures attached.</p></body></html>";
            objMail.ReceivedDateTime = Day;
            // The attachment's bytes are this exact string, so tests can compare the saved file's
            // content with it.
            objMail.Attachments = new ArrayList { Store.FileAttachment("report.txt", "Revenue up 4%.") };
            return objMail;
        }

        /// <summary>
        /// On-premises path: an explicit ExchangeVersion plus UserSMTPAdd makes the writer
        /// impersonate that address. The item must therefore land in that mailbox, not in the one
        /// store.Writer uses.
        /// </summary>
        [Fact]
        public void OnPremisesLogOnUsesVersionAndImpersonatesTheGivenAddress()
        {
            Store store = new Store();
            Office365EWSWriter writer = new Office365EWSWriter(store.TempPath, "exchange.local", store.Log);
            TORTEZA.Writer.SysWriterCommon.ExchangeUserCredentials credentials = Store.Credentials("exchange.local", Store.AdminPassword, true);
            credentials.UserSMTPAdd = "asmith@contoso.test";
            credentials.ExchangeVersion = TORTEZA.Writer.SysWriterCommon.ExchangeVersion.Exchange_Server_2010;
            Assert.True(writer.LogOn(credentials));
            Assert.True(Store.Add(writer, Store.Folder("\\Inbox", FolderType.Inbox), NewMail("On premises")));
            Assert.Contains("On premises", store.ItemText("asmith@contoso.test", "Inbox", "On premises"));

            // A fresh writer whose credentials have the wrong password must return false from
            // LogOn, not throw.
            Assert.False(new Office365EWSWriter(store.TempPath, "exchange.local", store.Log).LogOn(Store.Credentials("exchange.local", "wrong", true)));
        }

        /// <summary>
        /// Office 365 path with an empty server name. The impersonating writer from store.Writer
        /// files items in the default account's mailbox, while a LogOn with the last Credentials
        /// argument false writes into the admin's own mailbox.
        /// </summary>
        [Fact]
        public void Office365LogOnWithAndWithoutImpersonation()
        {
            Store store = new Store();
            Office365EWSWriter impersonating = store.Writer();
            Assert.True(Store.Add(impersonating, Store.Folder("\\Inbox", FolderType.Inbox), NewMail("For jdoe")));
            store.ItemFile("jdoe@contoso.test", "Inbox", "For jdoe");

            Office365EWSWriter own = new Office365EWSWriter(store.TempPath, "", store.Log);
            Assert.True(own.LogOn(Store.Credentials("", Store.AdminPassword, false)));
            Assert.True(Store.Add(own, Store.Folder("\\Inbox", FolderType.Inbox), NewMail("For admin")));
            store.ItemFile("admin@contoso.test", "Inbox", "For admin");

            // EwsEngine can also be logged on directly with impersonation, without the
            // Office365EWSWriter wrapper.
            Assert.True(new EwsEngine(store.TempPath, true).LoginO365MailBox(Store.Credentials("", Store.AdminPassword, true), true));

            // Wrong passwords fail both with and without impersonation. The server's 401 reply
            // must then appear in test.log in TempPath, the log the writers were given.
            Assert.False(new Office365EWSWriter(store.TempPath, "", store.Log).LogOn(Store.Credentials("", "wrong", true)));
            Assert.False(new Office365EWSWriter(store.TempPath, "", store.Log).LogOn(Store.Credentials("", "wrong", false)));
            Assert.Contains("(401) Unauthorized", File.ReadAllText(Path.Combine(store.TempPath, "test.log")));
        }

        /// <summary>
        /// Folder creation must be idempotent by path.
        /// </summary>
        [Fact]
        public void FolderPathIsCreatedOnceAndReusedByName()
        {
            Store store = new Store();
            Office365EWSWriter writer = store.Writer();
            // Two distinct Folder objects with the same path are used, so the writer has to match
            // existing folders by name, not by object identity. Exactly one Projects folder must
            // exist afterwards, holding both items under 2024.
            Folder projects = Store.Folder("\\Inbox\\Projects\\2024", FolderType.Inbox);
            Assert.True(Store.Add(writer, projects, NewMail("First")));
            Assert.True(Store.Add(writer, Store.Folder("\\Inbox\\Projects\\2024", FolderType.Inbox), NewMail("Second")));
            Assert.Single(Directory.GetDirectories(Path.Combine(store.Root, "jdoe@contoso.test", "Inbox"), "Projects"));
            Assert.Equal(2, Directory.GetFiles(Path.Combine(store.Root, "jdoe@contoso.test", "Inbox", "Projects", "2024"), "*.item.txt").Length);

            // The FolderType picks the parent well-known folder. This Calendar-typed path lands
            // under Calendar even though it starts at the root, and AddFolder alone creates it
            // without any item.
            Folder archive = Store.Folder("\\Archive 2023", FolderType.Calendar);
            Assert.True(writer.AddFolder(archive));
            Assert.True(Directory.Exists(Path.Combine(store.Root, "jdoe@contoso.test", "Calendar", "Archive 2023")));
        }

        /// <summary>
        /// A mail that carries an EML file is expected to be sent from that file. Recipients and
        /// the attachment in the written item therefore come from the EML, and the fields set on
        /// the Mail only fill gaps.
        /// </summary>
        [Fact]
        public void MailFromItsEmlFileKeepsRecipientsAndAttachments()
        {
            Store store = new Store();
            Mail mail = NewMail("From EML");
            // Writes the mail to an EML file in TempPath; the assert below relies on the path
            // being stored in m_strEMLFilePath, which the writer then reads.
            new MailManipulator().convertEmailItemToEml(ref mail, null, store.TempPath);
            Assert.True(File.Exists(mail.m_strEMLFilePath));
            // Bcc is set only after the EML is written, so it can reach the item only through the
            // overlay described below.
            mail.BCC = "audit@example.test";
            Assert.True(Store.Add(store.Writer(), Store.Folder("\\Inbox", FolderType.Inbox), mail));

            string text = store.ItemText("jdoe@contoso.test", "Inbox", "From EML");
            Assert.Contains("bob@example.test", text);
            Assert.Contains("carol@example.test", text);
            Assert.Contains("dave@example.test", text);
            // The EML had no Bcc, so the mail's own Bcc is laid over it.
            Assert.Contains("audit@example.test", text);
            Assert.Contains("report.txt", text);
            // The .eml sits beside the item file with the same base name. For x.item.txt,
            // ChangeExtension(null) gives x.item, and ChangeExtension(".eml") then gives x.eml.
            string eml = Path.ChangeExtension(Path.ChangeExtension(store.ItemFile("jdoe@contoso.test", "Inbox", "From EML"), null), ".eml");
            MimeKit.MimeMessage message = MimeKit.MimeMessage.Load(eml);
            // MimeKit parses the saved message; it must hold exactly one attachment, so sending
            // from the EML must not add the Mail's own attachment a second time.
            Assert.Equal("report.txt", message.Attachments.Single().ContentDisposition.FileName);
            // The temporary EML in TempPath is expected to be removed once the item is added.
            Assert.False(File.Exists(mail.m_strEMLFilePath));

            // An EML file that does not parse gives way to the mail's own fields.
            Mail broken = NewMail("Broken EML");
            broken.m_strEMLFilePath = Path.Combine(store.TempPath, "broken.eml");
            // An empty file is the unparseable input; the HTML body text set by NewMail must still
            // reach the item.
            File.WriteAllText(broken.m_strEMLFilePath, "");
            Assert.True(Store.Add(store.Writer(), Store.Folder("\\Inbox", FolderType.Inbox), broken));
            Assert.Contains("Figures attached.", store.ItemText("jdoe@contoso.test", "Inbox", "Broken EML"));
        }

        /// <summary>
        /// Without an EML file the mail is built field by field. File attachments are expected in a
        /// folder beside the item, named like the .eml sibling but with the .attachments extension,
        /// keeping their original bytes.
        /// </summary>
        [Fact]
        public void MailFieldByFieldWithFileAttachment()
        {
            Store store = new Store();
            Assert.True(Store.Add(store.Writer(), Store.Folder("\\Inbox", FolderType.Inbox), NewMail("Fields")));
            string file = store.ItemFile("jdoe@contoso.test", "Inbox", "Fields");
            string text = File.ReadAllText(file);
            Assert.Contains("bob@example.test", text);
            Assert.Contains("dave@example.test", text);
            Assert.Contains("Figures attached.", text);
            // The item text is expected to record that the body type is HTML.
            Assert.Contains("HTML", text);
            Assert.Equal("Revenue up 4%.", File.ReadAllText(Path.Combine(Path.ChangeExtension(Path.ChangeExtension(file, null), ".attachments"), "report.txt")));

            Mail encoded = NewMail("Encoded");
            // The HTML body arrives as UTF-8 bytes with a charset meta tag, so its non-ASCII text
            // must survive decoding. The raw TransportMessageHeader must keep its encoded word
            // exactly as given.
            encoded.ByteArrHtmlBody = System.Text.Encoding.UTF8.GetBytes("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /></head><body>Gr\u00fc\u00dfe</body></html>");
            encoded.TransportMessageHeader = "X-Original-Subject: =?utf-8?B?R3LDvMOfZQ==?=\r\n";
            Assert.True(Store.Add(store.Writer(), Store.Folder("\\Inbox", FolderType.Inbox), encoded));
            string encodedText = store.ItemText("jdoe@contoso.test", "Inbox", "Encoded");
            Assert.Contains("Gr\u00fc\u00dfe", encodedText);
            Assert.Contains("=?utf-8?B?R3LDvMOfZQ==?=", encodedText);
        }

        /// <summary>
        /// RequiredAttendees contains an empty entry between two addresses (';;'). It must be
        /// skipped while both real addresses still appear. IsRecurring follows whether a recurrence
        /// was passed.
        /// </summary>
        private static AppointmentItem Appointment(string p_strSubject, Recurrence p_objRecurrence)
        {
            AppointmentItem objItem = new AppointmentItem();
            objItem.m_objIPMClassType = IPMClassType.IPM_Appointment;
            objItem.Subject = p_strSubject;
            objItem.Start = Day;
            objItem.End = Day.AddHours(1);
            objItem.RequiredAttendees = "bob@example.test;;carol@example.test";
            objItem.IsRecurring = p_objRecurrence != null;
            objItem.RecurrenceObject = p_objRecurrence;
            return objItem;
        }

        /// <summary>
        /// Every recurrence runs from Day's date to six months later; callers fill in the part that
        /// belongs to the pattern type.
        /// </summary>
        private static Recurrence Recurring(RecType p_objType)
        {
            Recurrence objRecurrence = new Recurrence();
            objRecurrence.m_RecurrencePattern = p_objType;
            objRecurrence.RecurrenceStartDate = Day.Date;
            objRecurrence.RecurrenceEndDate = Day.Date.AddMonths(6);
            return objRecurrence;
        }

        /// <summary>
        /// Writes one appointment per recurrence type plus a one-off one with a Windows time zone
        /// name. It then checks the textual recurrence that each written item got.
        /// </summary>
        [Fact]
        public void AppointmentsWithEveryRecurrenceKind()
        {
            Store store = new Store();
            Office365EWSWriter writer = store.Writer();
            Folder calendar = Store.Folder("\\Calendar", FolderType.Calendar);

            Recurrence daily = Recurring(RecType.REC_TYPE_DAILY);
            // Every second day, ending after five occurrences; the item text must show interval=2.
            daily.DailyRecurrence = new DailyRecurrence { Interval = 2, EndAfter = true, Occurrence = 5 };
            Recurrence weekly = Recurring(RecType.REC_TYPE_WEEKLY);
            // WeekDays is a ';' list of day numbers; the text expected below maps 1;3;5 to Monday,
            // Wednesday and Friday.
            weekly.WeeklyRecurrence = new WeeklyRecurrence { Interval = 1, WeekDays = "1;3;5" };
            Recurrence monthly = Recurring(RecType.REC_TYPE_MONTHLY);
            monthly.MonthlyRecurrence = new MonthlyRecurrence { Interval = 1, RecSubType = RecSubType.SUB_TYPE_TWO, Week_Day = "2.3;4", NoEndDate = true };
            Recurrence yearly = Recurring(RecType.REC_TYPE_YEARLY);
            // Yearly on day 15 of Months.APR; the item text must name April.
            yearly.YearlyRecurrence = new YearlyRecurrence { RecSubType = RecSubType.SUB_TYPE_ONE, MonthOfYearEnum = Months.APR, DayOfMonth = "15", EndBy = true };
            Recurrence twice = Recurring(RecType.REC_TYPE_WEEKLY);
            twice.WeeklyRecurrence = new WeeklyRecurrence { Interval = 1, WeekDays = "1;3" };
            // All five appointments go into the same calendar Folder object; each is looked up
            // afterwards by its subject.
            foreach (var pair in new[] { Tuple.Create("Daily", daily), Tuple.Create("Weekly", weekly), Tuple.Create("Monthly", monthly), Tuple.Create("Yearly", yearly), Tuple.Create("Twice weekly", twice) })
                Assert.True(Store.Add(writer, calendar, Appointment(pair.Item1, pair.Item2)));
            AppointmentItem london = Appointment("London", null);
            // A Windows time zone display name that must be written as the IANA id Europe/London.
            london.TimeZone = "Greenwich Mean Time : Dublin, Edinburgh, Lisbon, London";
            Assert.True(Store.Add(writer, calendar, london));

            string text = store.ItemText("jdoe@contoso.test", "Calendar", "Daily");
            Assert.Contains("Daily interval=2", text);
            Assert.Contains("bob@example.test", text);
            Assert.Contains("carol@example.test", text);
            Assert.Contains("Weekly interval=1 days=Monday,Wednesday,Friday", store.ItemText("jdoe@contoso.test", "Calendar", "Weekly"));
            // "2.3;4": the second week, Wednesday and Thursday.
            string monthlyText = store.ItemText("jdoe@contoso.test", "Calendar", "Monthly");
            Assert.Contains("Wednesday,Thursday", monthlyText);
            Assert.Contains("Second", monthlyText);
            Assert.Contains("April", store.ItemText("jdoe@contoso.test", "Calendar", "Yearly"));
            Assert.Contains("Weekly interval=1 days=Monday,Wednesday", store.ItemText("jdoe@contoso.test", "Calendar", "Twice weekly"));
            Assert.Contains("Europe/London", store.ItemText("jdoe@contoso.test", "Calendar", "London"));
        }

        /// <summary>
        /// When several bodies are set, HTML beats RTF and RTF beats plain text. The RTF case also
        /// checks that bold RTF comes out as HTML.
        /// </summary>
        [Fact]
        public void BodyPrecedenceIsHtmlThenRtfThenText()
        {
            Store store = new Store();
            Office365EWSWriter writer = store.Writer();
            Folder calendar = Store.Folder("\\Calendar", FolderType.Calendar);
            AppointmentItem both = Appointment("Both", null);
            both.HTMLBody = "<p>html wins</p>";
            both.RTFBody = @"{\rtf1\ansi rtf loses\par}";
            AppointmentItem rtf = Appointment("Rtf", null);
            // The \b and \b0 control words around "noon" must turn into <strong>noon</strong>.
            rtf.RTFBody = @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0 Lunch at \b noon\b0\par}";
            rtf.Body = "plain loses";
            Assert.True(Store.Add(writer, calendar, both));
            Assert.True(Store.Add(writer, calendar, rtf));

            string bothText = store.ItemText("jdoe@contoso.test", "Calendar", "Both");
            Assert.Contains("html wins", bothText);
            Assert.DoesNotContain("rtf loses", bothText);
            string rtfText = store.ItemText("jdoe@contoso.test", "Calendar", "Rtf");
            Assert.Contains("<strong>noon</strong>", rtfText);
            Assert.DoesNotContain("plain loses", rtfText);
        }

        /// <summary>
        /// Gender 1 is expected as Male. FlagStatus 2 is expected as Flagged, with FlagDueBy
        /// written as the due time.
        /// </summary>
        [Fact]
        public void ContactLandsWithItsFields()
        {
            Store store = new Store();
            ContactItem contact = new ContactItem { m_objIPMClassType = IPMClassType.IPM_Contacts, Subject = "Bob Stone", FirstName = "Bob", LastName = "Stone", Email1Address = "bob@example.test", CompanyName = "Example Ltd", MobileTelephoneNumber = "+1 555 0100", Gender = 1, FlagStatus = 2, FlagDueBy = Day };
            Assert.True(Store.Add(store.Writer(), Store.Folder("\\Contacts", FolderType.Contacts), contact));
            string text = store.ItemText("jdoe@contoso.test", "Contacts", "Bob Stone");
            Assert.Contains("Stone", text);
            Assert.Contains("bob@example.test", text);
            Assert.Contains("Example Ltd", text);
            Assert.Contains("+1 555 0100", text);
            Assert.Contains("Male", text);
            Assert.Contains("Flag: Flagged, due 2024-03-04 09:30:00", text);
        }

        [Fact]
        public void TaskWithRecurrenceAndStatus()
        {
            Store store = new Store();
            Recurrence weekly = Recurring(RecType.REC_TYPE_WEEKLY);
            // All five working days, 1 to 5, must be folded into the single Weekday value.
            weekly.WeeklyRecurrence = new WeeklyRecurrence { Interval = 1, WeekDays = "1;2;3;4;5", EndAfter = true, Occurrence = 4 };
            // Status.WaitingOnSomeoneElse is expected under the EWS name WaitingForOthers, and
            // PercentComplete as 40.
            TaskItem task = new TaskItem { m_objIPMClassType = IPMClassType.IPM_Task, Subject = "Stand-up notes", StartDate = Day.Date, DueDate = Day.Date.AddDays(1), Status = Status.WaitingOnSomeoneElse, PercentComplete = 40, IsRecurring = true, ObjectRecurrence = weekly };
            Assert.True(Store.Add(store.Writer(), Store.Folder("\\Tasks", FolderType.Task), task));
            string text = store.ItemText("jdoe@contoso.test", "Tasks", "Stand-up notes");
            // Five week days make one "Weekday".
            Assert.Contains("days=Weekday", text);
            Assert.Contains("WaitingForOthers", text);
            Assert.Contains("40", text);

            // A start on the due date is not sent; a NUL inside the subject is cleaned out.
            TaskItem sameDay = new TaskItem { m_objIPMClassType = IPMClassType.IPM_Task, Subject = "Pay\0rent", StartDate = Day.Date, DueDate = Day.Date };
            Assert.True(Store.Add(store.Writer(), Store.Folder("\\Tasks", FolderType.Task), sameDay));
            // The leading newline limits the check to a StartDate field line, so other text
            // containing the word does not trip it.
            Assert.DoesNotContain("\nStartDate:", store.ItemText("jdoe@contoso.test", "Tasks", "Payrent"));
        }

        /// <summary>
        /// The note is filed under Notes although FolderType.Outbox is passed. Color 2 is expected
        /// as Pink.
        /// </summary>
        [Fact]
        public void NoteLandsWithColorAndBody()
        {
            Store store = new Store();
            NoteItem note = new NoteItem { m_objIPMClassType = IPMClassType.IPM_Notes, Subject = "Parking", Body = "Level 3, spot 42", Color = 2, Categories = "A,B;C" };
            Assert.True(Store.Add(store.Writer(), Store.Folder("\\Notes", FolderType.Outbox), note));
            string text = store.ItemText("jdoe@contoso.test", "Notes", "Parking");
            Assert.Contains("Level 3, spot 42", text);
            Assert.Contains("Pink", text);
            // Note categories split on ';' only.
            Assert.Contains("A,B", text);
        }

        /// <summary>
        /// Start at 09:30 plus a Duration of 45 minutes gives the 10:15 end expected in the text.
        /// </summary>
        [Fact]
        public void JournalEntryEndsAfterItsDuration()
        {
            Store store = new Store();
            JournalItem journal = new JournalItem { m_objIPMClassType = IPMClassType.IPM_Journal, Subject = "Call with Bob", Type = "Phone call", Start = Day, Duration = 45, Body = "Talked about the report." };
            Assert.True(Store.Add(store.Writer(), Store.Folder("\\Journal", FolderType.Diary), journal));
            string text = store.ItemText("jdoe@contoso.test", "Journal", "Call with Bob");
            Assert.Contains("Phone call", text);
            Assert.Contains("Talked about the report.", text);
            Assert.Contains("10:15", text);
        }

        [Fact]
        public void DistributionListKeepsValidMembers()
        {
            Store store = new Store();
            DistListItem list = new DistListItem { m_objIPMClassType = IPMClassType.IPM_DistributionList, Subject = "Team", DLName = "Team" };
            list.Members = new List<DistListEntry> {
                new DistListEntry { Name = "Bob Stone", EmailID = "bob@example.test" },
                new DistListEntry { Name = "Broken", EmailID = "not an address" },
                new DistListEntry { Name = "", EmailID = "" } };
            Assert.True(Store.Add(store.Writer(), Store.Folder("\\Contacts\\Groups", FolderType.Distributionlist), list));
            // The stored folder uses the platform separator, so the nested path is converted
            // before the item file is looked up.
            string text = store.ItemText("jdoe@contoso.test", "Contacts\\Groups".Replace('\\', Path.DirectorySeparatorChar), "Team");
            Assert.Contains("bob@example.test", text);
            Assert.DoesNotContain("not an address", text);
            Assert.Contains("default@default.com", text);
        }

        /// <summary>
        /// One mail holds a file attachment plus one embedded item of every kind. Each embedded
        /// item is expected as a *.item.txt file in the outer item's .attachments folder.
        /// </summary>
        [Fact]
        public void FileAndEmbeddedAttachmentsOfEveryKind()
        {
            Store store = new Store();
            Mail inner = NewMail("Inner mail");
            // An embedded mail and an embedded appointment each carry their own file attachment,
            // which must also be written out.
            inner.Attachments = new ArrayList { Store.FileAttachment("inner.txt", "nested bytes") };
            AppointmentItem appointment = Appointment("Inner appointment", null);
            appointment.Attachments = new ArrayList { Store.FileAttachment("agenda.txt", "agenda") };
            Mail outer = NewMail("Outer");
            outer.Attachments = new ArrayList {
                Store.FileAttachment("plain.bin", "top level"),
                Store.Embedded(inner), Store.Embedded(appointment),
                Store.Embedded(new ContactItem { Subject = "Inner contact", FirstName = "Carol" }),
                Store.Embedded(new TaskItem { Subject = "Inner task" }),
                Store.Embedded(new NoteItem { Subject = "Inner note", Body = "n" }),
                Store.Embedded(new JournalItem { Subject = "Inner journal", Start = Day }),
                Store.Embedded(new DistListItem { Subject = "Inner list", DLName = "Inner list" }) };
            Assert.True(Store.Add(store.Writer(), Store.Folder("\\Inbox", FolderType.Inbox), outer));

            string attachments = Path.ChangeExtension(Path.ChangeExtension(store.ItemFile("jdoe@contoso.test", "Inbox", "Outer"), null), ".attachments");
            Assert.Equal("top level", File.ReadAllText(Path.Combine(attachments, "plain.bin")));
            string all = string.Join("\n", Directory.GetFiles(attachments, "*.item.txt").Select(File.ReadAllText));
            foreach (string subject in new[] { "Inner mail", "Inner appointment", "Inner contact", "Inner task", "Inner note", "Inner journal", "Inner list" })
                Assert.Contains("Subject: " + subject, all);
            // All directories are searched because the attachments of embedded items sit in deeper
            // folders than the top-level ones.
            string[] nested = Directory.GetFiles(attachments, "*", SearchOption.AllDirectories);
            Assert.Contains(nested, f => Path.GetFileName(f) == "inner.txt" && File.ReadAllText(f) == "nested bytes");
            Assert.Contains(nested, f => Path.GetFileName(f) == "agenda.txt");
        }
    }
}
