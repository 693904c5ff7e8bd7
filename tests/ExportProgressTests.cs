/*
 * Runs the program's export flow the way a user does. A DestinationForm is filled in, CreateExport
 * returns an ExportProgress window or null when log on fails, and the window either runs
 * synchronously through RunExport or is shown while events are pumped. Results are read back from
 * the window itself: the first Label holds the final status line and the first DataGridView holds
 * the report row. ExportProgress.Reader, ExportProgress.Writer and
 * ApplicationSettingInfo.ReportTypeInfo are static and are set before a run, so each run depends
 * on the values the previous test left.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RalteVik;
using Models = RalteVik.Models;
using TORTEZA.SysMessagingItems;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program as a user drives it: start, destination screen, export window.
    /// </summary>
    public class ExportProgressTests : IDisposable
    {
        /// <summary>
        /// Shared example source; a full export of it is expected to give 15 items.
        /// </summary>
        private static readonly string Example = Store.RepoFile("stubs/example/source.xml");
        private readonly Store store = new Store();

        /// <summary>
        /// Puts the static report type back to SingleTier, because one test switches it to Complete
        /// and later tests would otherwise inherit that.
        /// </summary>
        public void Dispose()
        {
            ApplicationSettingInfo.ReportTypeInfo = ReportType.SingleTier;
        }

        /// <summary>
        /// PST destination: items end up under p_strFolder in a subfolder named after the file name
        /// "Backup", which the PST tests read back.
        /// </summary>
        private static DestinationForm PstScreen(string p_strSource, string p_strFolder)
        {
            DestinationForm screen = new DestinationForm(p_strSource);
            screen.TB_DestinationFolder.Text = p_strFolder;
            screen.TB_FileName.Text = "Backup";
            return screen;
        }

        /// <summary>
        /// Exchange destination: logs on as admin with the given password and impersonates the
        /// account typed into TB_AccountName.
        /// </summary>
        private static DestinationForm MailboxScreen(string p_strSource, string p_strPassword)
        {
            DestinationForm screen = new DestinationForm(p_strSource);
            screen.RB_Exchange.Checked = true;
            Office365WSWriterPanel panel = screen.objDestinationForm_Office365WSWriter;
            panel.TB_AdminUser.Text = "admin";
            panel.TB_AdminPassword.Text = p_strPassword;
            panel.TB_AccountName.Text = "jdoe";
            panel.CB_Impersonation.Checked = true;
            return screen;
        }

        /// <summary>
        /// Relies on the status label being the first Label in the form's Controls.
        /// </summary>
        private static string Status(Form p_objForm)
        {
            return p_objForm.Controls.OfType<Label>().First().Text;
        }

        /// <summary>
        /// Row 0 is read because a single source file gives one report row.
        /// </summary>
        private static object Cell(ExportProgress p_objProgress, int p_intColumn)
        {
            return p_objProgress.Controls.OfType<DataGridView>().First().Rows[0].Cells[p_intColumn].Value;
        }

        /// <summary>
        /// A source file holding p_objItems; each item names its folder by its id's folder id.
        /// </summary>
        private static string Source(Models.Readers p_objReader, params GenericMessageItem[] p_objItems)
        {
            // Sets the static reader type as a side effect, so the export parses the new file with
            // that reader.
            ExportProgress.Reader = p_objReader;
            Stubs.SourceStore source = new Stubs.SourceStore();
            source.Folders.Add(Store.Folder("\\Inbox", FolderType.Inbox));
            source.Folders.Add(Store.Folder("\\Contacts", FolderType.Contacts));
            source.Items.AddRange(p_objItems);
            string path = Path.Combine(Store.NewDir("source"), "source.xml");
            using (FileStream stream = File.Create(path))
                Stubs.SourceStore.Serializer.Serialize(stream, source);
            return path;
        }

        private static GenericItemID InFolder(string p_strFolderId)
        {
            // Only the folder id is filled in; it must equal the path of one of the two folders
            // Source adds, or the item has no folder.
            return new GenericItemID { m_objFolderID = new GenericFolderID { m_strFolderID = p_strFolderId } };
        }

        private static Mail Mail(string p_strSubject, DateTime p_dtReceived)
        {
            return new Mail { m_objIPMClassType = IPMClassType.IPM_Mail, m_objMailID = InFolder("\\Inbox"), FolderPath = "\\Inbox", Subject = p_strSubject, SenderEmailAddress = "ann@example.test", To = "bob@example.test", Body = "Hello", ReceivedDateTime = p_dtReceived };
        }

        private static ContactItem Contact(string p_strSubject)
        {
            return new ContactItem { m_objIPMClassType = IPMClassType.IPM_Contacts, Contact_ID = InFolder("\\Contacts"), FoldePath = "\\Contacts", Subject = p_strSubject, FirstName = p_strSubject };
        }

        [Fact]
        public void StartCommandOpensTheDestinationScreen()
        {
            // Starts the built exe under mono with the OLM reader and the example file. A process
            // still running after 5 seconds means the destination screen stayed open; it is then
            // killed so the test cannot hang.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Store.RepoFile("RalteVik/bin/Debug/net48/RalteVik.exe") + "\" OLM \"" + Example + "\"");
            start.UseShellExecute = false;
            using (Process program = Process.Start(start))
            {
                bool exited = program.WaitForExit(5000);
                if (!exited)
                    program.Kill();
                Assert.False(exited, "the destination screen stays open");
            }
        }

        [Fact]
        public void WrongPasswordIsShownAndTheScreenStays()
        {
            // On a failed log on, CreateExport returns null and the screen's message label says
            // why.
            DestinationForm screen = MailboxScreen(Example, "wrong");
            Assert.Null(screen.CreateExport());
            Assert.Contains("Log on failed", screen.LBL_Message.Text);
        }

        /// <summary>
        /// The window is shown and events are pumped up to 600 times 50 ms, about 30 seconds, until
        /// the status starts with "Export finished". Each of the 15 items is then found in its
        /// mailbox folder.
        /// </summary>
        [Fact]
        public void ExampleExportsEveryItemIntoTheMailbox()
        {
            ExportProgress.Reader = Models.Readers.OLM;
            ExportProgress progress = MailboxScreen(Example, Store.AdminPassword).CreateExport();
            progress.Show();
            for (int i = 0; i < 600 && !Status(progress).StartsWith("Export finished"); i++)
                Pump(50);
            Assert.Equal("Export finished: 15 exported, 0 failed.", Status(progress));
            progress.Close();

            string mailbox = "jdoe@contoso.test";
            store.ItemFile(mailbox, "Inbox", "Quarterly report");
            store.ItemFile(mailbox, "Inbox", "Lunch");
            Assert.Contains("Original request", store.ItemText(mailbox, Path.Combine("Inbox", "Projects"), "Fwd: Original request"));
            Assert.Contains("Weekly", store.ItemText(mailbox, "Calendar", "Team meeting"));
            store.ItemFile(mailbox, "Calendar", "Board review");
            store.ItemFile(mailbox, "Contacts", "Bob Stone");
            store.ItemFile(mailbox, "Contacts", "Carol White");
            store.ItemFile(mailbox, Path.Combine("Contacts", "Groups"), "Team");
            store.ItemFile(mailbox, Path.Combine("Contacts", "Groups"), "Family");
            store.ItemFile(mailbox, "Tasks", "Send invoices");
            store.ItemFile(mailbox, "Tasks", "Water the plants");
            store.ItemFile(mailbox, "Journal", "Call with Bob");
            store.ItemFile(mailbox, "Journal", "Meeting notes");
            store.ItemFile(mailbox, "Notes", "Wi-Fi password");
            store.ItemFile(mailbox, "Notes", "Parking");
        }

        /// <summary>
        /// PST output is flat by folder name: Projects sits beside Inbox rather than inside it, and
        /// Groups beside Contacts.
        /// </summary>
        [Fact]
        public void PstExportWritesEachItemUnderDestinationAndFileName()
        {
            ExportProgress.Reader = Models.Readers.OLM;
            string destination = Store.NewDir("pst");
            ExportProgress progress = PstScreen(Example, destination).CreateExport();
            progress.RunExport();
            Assert.Equal("Export finished: 15 exported, 0 failed.", Status(progress));
            string backup = Path.Combine(destination, "Backup");
            Assert.Equal(2, Directory.GetFiles(Path.Combine(backup, "Inbox"), "*.xml").Length);
            Assert.Single(Directory.GetFiles(Path.Combine(backup, "Projects"), "*.xml"));
            foreach (string folder in new[] { "Calendar", "Contacts", "Tasks", "Journal", "Notes", "Groups" })
                Assert.Equal(2, Directory.GetFiles(Path.Combine(backup, folder), "*.xml").Length);
            Assert.Contains("Team meeting", string.Concat(Directory.GetFiles(Path.Combine(backup, "Calendar")).Select(File.ReadAllText)));
        }

        /// <summary>
        /// A writer that rejects every item, so a false from AddItem can be checked to count as a
        /// failure.
        /// </summary>
        private class RefusingWriter : TORTEZA.Writer.IWriter
        {
            public bool AddItem(Folder p_objFolder, TORTEZA.Writer.CreateParams p_objCreateParams)
            {
                return false;
            }
        }

        [Fact]
        public void ItemsThePstWriterRefusesAreCountedAsFailed()
        {
            ExportProgress.Reader = Models.Readers.OLM;
            ExportProgress.Writer = Models.Writers.PST;
            // Built directly with the refusing writer instead of through CreateExport, so
            // DestinationFolderPath has to be set by hand.
            ExportProgress progress = new ExportProgress(new DestinationForm(Example), new RefusingWriter(), null);
            progress.DestinationFolderPath = Store.NewDir("pst");
            progress.RunExport();
            Assert.Equal("Export finished: 0 exported, 15 failed.", Status(progress));
        }

        /// <summary>
        /// A Complete report leaves column 0 empty and puts one count per item kind in the row:
        /// 3+4+2+2+2+2 makes the 15 items. SingleTier gives only the file name and the total of 15.
        /// </summary>
        [Fact]
        public void ReportColumnsFollowTheReportType()
        {
            ApplicationSettingInfo.ReportTypeInfo = ReportType.Complete;
            ExportProgress.Reader = Models.Readers.OLM;
            ExportProgress complete = PstScreen(Example, Store.NewDir("pst")).CreateExport();
            complete.RunExport();
            Assert.Equal(new object[] { null, "source.xml", 3, 4, 2, 2, 2, 2 }, Enumerable.Range(0, 8).Select(c => Cell(complete, c)).ToArray());

            ApplicationSettingInfo.ReportTypeInfo = ReportType.SingleTier;
            ExportProgress single = PstScreen(Example, Store.NewDir("pst")).CreateExport();
            single.RunExport();
            Assert.Equal(new object[] { "source.xml", 15, null }, Enumerable.Range(0, 3).Select(c => Cell(single, c)).ToArray());
        }

        [Fact]
        public void DateFilterKeepsBothEndsOfTheRange()
        {
            DateTime from = new DateTime(2024, 5, 1);
            // The range runs from the From date to a To date two days later. The mail at 23:59 on
            // the To date is kept, so the To date counts as a whole day. The mails one minute
            // before and one day after are counted as failed, which gives 2 exported and 2 failed.
            string source = Source(Models.Readers.PFC, Mail("Before", from.AddMinutes(-1)), Mail("First day", from), Mail("Last day", from.AddDays(2).AddHours(23).AddMinutes(59)), Mail("After", from.AddDays(3)));
            DestinationForm screen = MailboxScreen(source, Store.AdminPassword);
            screen.objDestinationForm_Office365WSWriter.CB_DateFilter.Checked = true;
            screen.objDestinationForm_Office365WSWriter.DTP_FromDate.Value = from;
            screen.objDestinationForm_Office365WSWriter.DTP_ToDate.Value = from.AddDays(2);
            ExportProgress progress = screen.CreateExport();
            progress.RunExport();
            Assert.Equal("Export finished: 2 exported, 2 failed.", Status(progress));
            store.ItemFile("jdoe@contoso.test", "Inbox", "First day");
            store.ItemFile("jdoe@contoso.test", "Inbox", "Last day");
        }

        [Fact]
        public void AttachmentsOfFiftyMillionBytesFailTheMail()
        {
            Mail big = Mail("Big", DateTime.Now);
            // Two 25,000,000-byte attachments add up to 50,000,000 bytes in one mail, which must
            // fail, while the 10-byte mail still goes through.
            big.Attachments = new ArrayList { new Attachment { FileName = "a.bin", AsArray = new byte[25000000] }, new Attachment { FileName = "b.bin", AsArray = new byte[25000000] } };
            Mail small = Mail("Small", DateTime.Now);
            small.Attachments = new ArrayList { new Attachment { FileName = "a.bin", AsArray = new byte[10] } };
            ExportProgress progress = MailboxScreen(Source(Models.Readers.PFC, big, small), Store.AdminPassword).CreateExport();
            progress.RunExport();
            Assert.Equal("Export finished: 1 exported, 1 failed.", Status(progress));
            store.ItemFile("jdoe@contoso.test", "Inbox", "Small");
        }

        [Fact]
        public void DemoStopsTheExportAtTwentyFiveItems()
        {
            // Thirty contacts with the PFC reader. The demo limit must stop at 25 written files
            // and show a notice label.
            string source = Source(Models.Readers.PFC, Enumerable.Range(1, 30).Select(i => (GenericMessageItem)Contact("Contact " + i)).ToArray());
            string destination = Store.NewDir("pst");
            ExportProgress progress = PstScreen(source, destination).CreateExport();
            progress.RunExport();
            Assert.Equal(25, Directory.GetFiles(Path.Combine(destination, "Backup", "Contacts")).Length);
            Assert.Contains(progress.Controls.OfType<Label>(), l => l.Text.Contains("demo version exports 25 items"));
        }

        [Fact]
        public void OlmDemoExportsTenItemsOfOneFolder()
        {
            // With the OLM reader the demo limit is 10. The other 2 of the 12 contacts are not
            // counted as failed.
            string source = Source(Models.Readers.OLM, Enumerable.Range(1, 12).Select(i => (GenericMessageItem)Contact("Contact " + i)).ToArray());
            ExportProgress progress = PstScreen(source, Store.NewDir("pst")).CreateExport();
            progress.RunExport();
            Assert.Equal("Export finished: 10 exported, 0 failed.", Status(progress));
        }

        /// <summary>
        /// Pumps the WinForms message loop in 50 ms steps. p_intMilliseconds is cut down to whole
        /// steps, so 120 gives 2 steps and anything under 50 does nothing.
        /// </summary>
        private static void Pump(int p_intMilliseconds)
        {
            for (int i = 0; i < p_intMilliseconds / 50; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void PauseHoldsTheReaderUntilResume()
        {
            // Pause is clicked at once, then the count of written files is taken after 0.5 s and
            // again 1 s later. Equal counts below 6 show the reader is held; after Resume all 6
            // must finish.
            string source = Source(Models.Readers.PFC, Enumerable.Range(1, 6).Select(i => (GenericMessageItem)Contact("Contact " + i)).ToArray());
            string contacts = Path.Combine(Store.NewDir("pst"), "Backup", "Contacts");
            ExportProgress progress = PstScreen(source, Path.GetDirectoryName(Path.GetDirectoryName(contacts))).CreateExport();
            progress.Show();
            Button pause = progress.Controls.OfType<Button>().First(b => b.Text == "Pause");
            pause.PerformClick();
            Pump(500);
            int held = Directory.GetFiles(contacts).Length;
            Pump(1000);
            Assert.Equal(held, Directory.GetFiles(contacts).Length);
            Assert.True(held < 6);
            Assert.Equal("Resume", pause.Text);
            pause.PerformClick();
            for (int i = 0; i < 100 && !Status(progress).StartsWith("Export finished"); i++)
                Pump(50);
            Assert.Equal("Export finished: 6 exported, 0 failed.", Status(progress));
            progress.Close();
        }
    }
}
