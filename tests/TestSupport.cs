/*
 * Shared helpers for the writer tests. Each Store makes a new temporary root holding an accounts
 * file, points the EWS_STORE environment variable at it, and opens a log in its own temp
 * directory. Tests build credentials, folders and attachments with the static helpers, get a
 * logged-on writer from Writer, push items with Add, and then find the written item file by its
 * Subject line with ItemFile or ItemText. Because the variable is process-wide, the most recently
 * constructed Store decides which root EWS_STORE names.
 */
using System;
using System.IO;
using System.Linq;
using Logger;
using TORTEZA.ExchangeEwsWriter;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;
using Xunit;

// EwsEngine keeps its service in static fields and EWS_STORE is process-wide: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A fresh stand-in mailbox store (EWS_STORE) with three accounts, and ways to read what landed in it.
    /// </summary>
    internal class Store
    {
        public const string AdminPassword = "Adm1n-pass";
        public readonly string Root = NewDir("store");
        public readonly string TempPath = NewDir("temp");
        public readonly ExceptionLogger Log;

        public Store()
        {
            // Each line holds three space-separated fields, and there are four lines in all.
            File.WriteAllText(Path.Combine(Root, "accounts.txt"),
                "admin " + AdminPassword + " admin@contoso.test\ncn=admin secret admin@contoso.test\njdoe jd-pass jdoe@contoso.test\nasmith as-pass asmith@contoso.test\n");
            // This is set only after accounts.txt exists, so the root that EWS_STORE names already
            // holds it.
            Environment.SetEnvironmentVariable("EWS_STORE", Root);
            Log = new ExceptionLogger(Path.Combine(TempPath, "test.log"));
        }

        public static string NewDir(string p_strName)
        {
            // The Guid in "N" format is 32 hex digits without hyphens, so every call gets a
            // directory of its own and separate runs never share one.
            string dir = Path.Combine(Path.GetTempPath(), "ralte-tests", p_strName + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The admin user name and the jdoe account name are fixed, so tests vary only the server,
        /// the admin password and the impersonation flag.
        /// </summary>
        public static ExchangeUserCredentials Credentials(string p_strServer, string p_strPassword, bool p_blnImpersonation)
        {
            ExchangeUserCredentials objCredentials = new ExchangeUserCredentials();
            objCredentials.ExchangeServerIP = p_strServer;
            objCredentials.UserAdmin.UserName = "admin";
            objCredentials.UserAdmin.Password = p_strPassword;
            objCredentials.SamAccountName = "jdoe";
            objCredentials.UseImpersonation = p_blnImpersonation;
            return objCredentials;
        }

        /// <summary>
        /// An Office 365 writer logged on to jdoe's mailbox by impersonation.
        /// </summary>
        public Office365EWSWriter Writer()
        {
            Office365EWSWriter objWriter = new Office365EWSWriter(TempPath, "", Log);
            // If LogOn returns false, the assertion fails the test here, so callers only ever
            // receive a writer whose LogOn succeeded.
            Assert.True(objWriter.LogOn(Credentials("", AdminPassword, true)));
            return objWriter;
        }

        public static Folder Folder(string p_strPath, FolderType p_objType)
        {
            Folder objFolder = new Folder();
            objFolder.m_strFolderID = p_strPath;
            objFolder.m_folderPath = p_strPath;
            // The path also serves as the folder ID, and its last backslash segment becomes the
            // name: "Inbox\Sub" gives "Sub".
            objFolder.m_strFolderName = p_strPath.Split('\\').Last();
            objFolder.m_FolderType = p_objType;
            return objFolder;
        }

        /// <summary>
        /// Adds the folder, then the item into it, through the writer as ExportProgress does.
        /// </summary>
        public static bool Add(Office365EWSWriter p_objWriter, Folder p_objFolder, GenericMessageItem p_objItem)
        {
            // The result of AddFolder is discarded, so only the result of AddItem reaches the
            // caller.
            p_objWriter.AddFolder(p_objFolder);
            CreateParams objParams = new CreateParams();
            objParams.objGenericMsgItem = p_objItem;
            return p_objWriter.AddItem(p_objFolder, objParams);
        }

        /// <summary>
        /// The item file whose subject line is p_strSubject, anywhere under p_strFolder of the mailbox.
        /// </summary>
        public string ItemFile(string p_strMailbox, string p_strFolder, string p_strSubject)
        {
            string dir = Path.Combine(Root, p_strMailbox, p_strFolder);
            // Only the folder's own directory is searched, not its subfolders, and a file matches
            // only if one of its lines is exactly "Subject: " followed by the subject.
            string[] files = Directory.GetFiles(dir, "*.item.txt", SearchOption.TopDirectoryOnly)
                .Where(f => File.ReadAllLines(f).Contains("Subject: " + p_strSubject)).ToArray();
            // Exactly one match is required; zero matches or duplicates fail the test with the
            // directory and the count found.
            Assert.True(files.Length == 1, "one item '" + p_strSubject + "' in " + dir + ", found " + files.Length);
            return files[0];
        }

        public string ItemText(string p_strMailbox, string p_strFolder, string p_strSubject)
        {
            return File.ReadAllText(ItemFile(p_strMailbox, p_strFolder, p_strSubject));
        }

        public static Attachment FileAttachment(string p_strName, string p_strContent)
        {
            Attachment objAttachment = new Attachment();
            objAttachment.FileName = p_strName;
            // The content is stored as its UTF-8 bytes.
            objAttachment.AsArray = System.Text.Encoding.UTF8.GetBytes(p_strContent);
            return objAttachment;
        }

        public static Attachment Embedded(GenericMessageItem p_objItem)
        {
            Attachment objAttachment = new Attachment();
            // The attachment takes the subject of the wrapped item as its file name.
            objAttachment.FileName = p_objItem.Subject;
            objAttachment.IsEmbeded = true;
            objAttachment.EmbeddedMessage = p_objItem;
            return objAttachment;
        }

        public static string RepoFile(string p_strPath)
        {
            // Climbs four levels from the test output directory; with output under
            // tests/bin/Debug/<framework>, that lands at the repository root.
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", p_strPath));
        }
    }
}
