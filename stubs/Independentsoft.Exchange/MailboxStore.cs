// Stand-in for the Independentsoft.Exchange EWS client library together with the Exchange / Office 365
// server it talks to: no network, everything happens in-process on disk. This file: the "server".
//
// Store layout (EWS_STORE names the store folder; it is read at every call):
//   <EWS_STORE>/accounts.txt          one account a line: "user password smtp-address"
//                                     (blank lines and lines starting with # are ignored)
//   <EWS_STORE>/<smtp-address>/       a mailbox; this directory is the message folder root
//                                     (StandardFolder.MsgFolderRoot, "Top of Information Store")
//   <mailbox>/Inbox, Drafts, Sent Items, Deleted Items, Outbox, Junk Email, Calendar, Contacts,
//             Tasks, Journal, Notes   the standard folders, made when the mailbox is opened and
//                                     again whenever one is missing
//   <folder>/.folder                  marks a directory as a folder: "FolderClass: IPF.xxx" and
//                                     "DisplayName: ..." lines
//   <folder>/<n>-<subject>.item.txt   one item: readable "Name: value" lines of its set properties
//   <folder>/<n>-<subject>.eml        the MIME of a message built from MIME
//   <folder>/<n>-<subject>.attachments/   its attachments: file attachments as their bytes under
//                                     their name, item attachments as <n>-<name>.item.txt files
//                                     (with their own .attachments/ folder); each attachment also
//                                     adds an "Attachment: ..." line to its parent's file
// Folder, item and attachment ids are the paths relative to EWS_STORE, with '/' separators.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace Independentsoft.Exchange
{
    internal sealed class Account
    {
        internal string User;
        internal string Password;
        internal string Smtp;
    }

    internal static class Accounts
    {
        internal static string StoreRoot()
        {
            string root = Environment.GetEnvironmentVariable("EWS_STORE");
            if (string.IsNullOrEmpty(root))
                throw new ServiceRequestException("The request failed. The environment variable EWS_STORE does not name the mailbox store folder.");
            root = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (!Directory.Exists(root))
                throw new ServiceRequestException("The request failed. The mailbox store folder " + root + " (EWS_STORE) does not exist.");
            return root;
        }

        internal static List<Account> Read(string root)
        {
            List<Account> accounts = new List<Account>();
            string file = Path.Combine(root, "accounts.txt");
            if (!File.Exists(file)) return accounts;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 3) continue;
                accounts.Add(new Account { User = parts[0], Password = parts[1], Smtp = parts[2] });
            }
            return accounts;
        }

        /// <summary>The account whose user name or SMTP address is the given name (any case).</summary>
        internal static Account Find(List<Account> accounts, string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            foreach (Account a in accounts)
                if (string.Equals(a.User, name, StringComparison.OrdinalIgnoreCase) || string.Equals(a.Smtp, name, StringComparison.OrdinalIgnoreCase))
                    return a;
            return null;
        }

        /// <summary>The account of the credential; a wrong user or password throws the 401 error.</summary>
        internal static Account LogOn(List<Account> accounts, NetworkCredential credential)
        {
            Account account = credential == null ? null : Find(accounts, credential.UserName);
            if (account == null || account.Password != credential.Password)
                throw new ServiceRequestException("The request failed. The remote server returned an error: (401) Unauthorized.");
            return account;
        }
    }

    /// <summary>One call's view of the store: the mailbox it acts on.</summary>
    internal sealed class StoreSession
    {
        private const string FolderFile = ".folder";
        private const string ItemExt = ".item.txt";

        private static readonly object[][] s_standardFolders =
        {
            new object[] { StandardFolder.Inbox, "Inbox", "IPF.Note" },
            new object[] { StandardFolder.Drafts, "Drafts", "IPF.Note" },
            new object[] { StandardFolder.SentItems, "Sent Items", "IPF.Note" },
            new object[] { StandardFolder.DeletedItems, "Deleted Items", "IPF.Note" },
            new object[] { StandardFolder.Outbox, "Outbox", "IPF.Note" },
            new object[] { StandardFolder.JunkEmail, "Junk Email", "IPF.Note" },
            new object[] { StandardFolder.Calendar, "Calendar", "IPF.Appointment" },
            new object[] { StandardFolder.Contacts, "Contacts", "IPF.Contact" },
            new object[] { StandardFolder.Tasks, "Tasks", "IPF.Task" },
            new object[] { StandardFolder.Journal, "Journal", "IPF.Journal" },
            new object[] { StandardFolder.Notes, "Notes", "IPF.StickyNote" },
        };

        private readonly string m_root;
        private readonly string m_mailbox;

        private StoreSession(string root, string mailbox)
        {
            m_root = root;
            m_mailbox = mailbox;
        }

        /// <summary>Checks the credential and opens the impersonated (or else the own) mailbox.</summary>
        internal static StoreSession Open(NetworkCredential credential, Identity impersonation)
        {
            string root = Accounts.StoreRoot();
            List<Account> accounts = Accounts.Read(root);
            Account owner = Accounts.LogOn(accounts, credential);
            if (impersonation != null)
            {
                // The impersonated mailbox is opened as long as its name, or its SMTP address,
                // matches a line in accounts.txt. Exchange also requires the logged-on account to
                // hold the ApplicationImpersonation right, and refuses the request without it.
                owner = Accounts.Find(accounts, impersonation.Name);
                if (owner == null)
                    throw new ServiceRequestException("The impersonation principal name '" + impersonation.Name + "' is invalid: no such account in accounts.txt.");
            }
            StoreSession session = new StoreSession(root, Path.Combine(root, SafeName(owner.Smtp, 255)));
            EnsureFolder(session.m_mailbox, "Top of Information Store", "IPF.Note");
            foreach (object[] standard in s_standardFolders)
                EnsureFolder(Path.Combine(session.m_mailbox, (string)standard[1]), (string)standard[1], (string)standard[2]);
            return session;
        }

        // ---- folders ----

        internal string StandardDir(StandardFolder folder)
        {
            if (folder == StandardFolder.MsgFolderRoot) return m_mailbox;
            foreach (object[] standard in s_standardFolders)
            {
                if ((StandardFolder)standard[0] != folder) continue;
                string dir = Path.Combine(m_mailbox, (string)standard[1]);
                EnsureFolder(dir, (string)standard[1], (string)standard[2]);
                return dir;
            }
            throw new ServiceRequestException("The distinguished folder " + folder + " is not known.");
        }

        internal string FolderDir(FolderId folderId)
        {
            string dir = folderId == null ? null : Resolve(folderId.Id);
            if (dir == null || !File.Exists(Path.Combine(dir, FolderFile)))
                throw new ServiceRequestException("The specified folder could not be found in the store.");
            return dir;
        }

        internal Folder LoadFolder(string dir)
        {
            Folder folder = new Folder { DisplayName = Path.GetFileName(dir), FolderId = new FolderId(ToId(dir)) };
            foreach (string line in File.ReadAllLines(Path.Combine(dir, FolderFile)))
            {
                if (line.StartsWith("FolderClass: ")) folder.FolderClassName = line.Substring(13);
                else if (line.StartsWith("DisplayName: ")) folder.DisplayName = line.Substring(13);
            }
            return folder;
        }

        internal IList<Folder> FindFolders(string dir, bool deep)
        {
            List<Folder> folders = new List<Folder>();
            string[] subdirs = Directory.GetDirectories(dir);
            Array.Sort(subdirs, StringComparer.Ordinal);
            foreach (string sub in subdirs)
            {
                if (!File.Exists(Path.Combine(sub, FolderFile))) continue;
                folders.Add(LoadFolder(sub));
                if (deep) folders.AddRange(FindFolders(sub, true));
            }
            return folders;
        }

        internal FolderId CreateFolder(Folder folder, string parentDir)
        {
            if (folder == null || string.IsNullOrEmpty(folder.DisplayName) || folder.DisplayName.Trim().Length == 0)
                throw new ServiceRequestException("The folder has no display name.");
            foreach (Folder existing in FindFolders(parentDir, false))
                if (string.Equals(existing.DisplayName, folder.DisplayName, StringComparison.OrdinalIgnoreCase))
                    throw new ServiceRequestException("A folder with the specified name already exists.");
            string name = SafeName(folder.DisplayName, 255);
            string dir = Path.Combine(parentDir, name);
            for (int n = 2; Directory.Exists(dir) || File.Exists(dir); n++)
                dir = Path.Combine(parentDir, name + " (" + n + ")");
            Directory.CreateDirectory(dir);
            WriteFolderFile(dir, folder.DisplayName, folder.FolderClassName ?? "IPF.Note");
            folder.FolderId = new FolderId(ToId(dir));
            return folder.FolderId;
        }

        private static void EnsureFolder(string dir, string displayName, string folderClass)
        {
            if (File.Exists(Path.Combine(dir, FolderFile))) return;
            Directory.CreateDirectory(dir);
            WriteFolderFile(dir, displayName, folderClass);
        }

        private static void WriteFolderFile(string dir, string displayName, string folderClass)
        {
            File.WriteAllText(Path.Combine(dir, FolderFile), "FolderClass: " + folderClass + "\nDisplayName: " + displayName + "\n", ItemText.Utf8);
        }

        // ---- items ----

        internal ItemId CreateItem(Item item, string folderDir)
        {
            if (item == null) throw new ServiceRequestException("The request holds no item.");
            item.ItemId = new ItemId(ToId(WriteItem(item, folderDir, null)));
            return item.ItemId;
        }

        internal ItemId MoveItem(ItemId itemId, string destinationDir)
        {
            string source = itemId == null ? null : Resolve(itemId.Id);
            if (source == null || !source.EndsWith(ItemExt, StringComparison.Ordinal) || !File.Exists(source)
                || !File.Exists(Path.Combine(Path.GetDirectoryName(source), FolderFile)))
                throw new ServiceRequestException("The specified object was not found in the store.");
            string name = Path.GetFileName(source);
            string target = Path.Combine(destinationDir, NextNumber(destinationDir) + "-" + name.Substring(name.IndexOf('-') + 1));
            string sourceBase = BaseOf(source), targetBase = BaseOf(target);
            File.Move(source, target);
            if (File.Exists(sourceBase + ".eml")) File.Move(sourceBase + ".eml", targetBase + ".eml");
            if (Directory.Exists(sourceBase + ".attachments")) Directory.Move(sourceBase + ".attachments", targetBase + ".attachments");
            return new ItemId(ToId(target));
        }

        /// <summary>Writes the item's file (and .eml, and attachments it already holds); returns its path.</summary>
        private string WriteItem(Item item, string dir, string attachmentName)
        {
            string kind = item.GetType().Name;
            string title = attachmentName ?? item.Subject;
            if (string.IsNullOrEmpty(title) && item is DistributionList) title = ((DistributionList)item).DisplayName;
            if (string.IsNullOrEmpty(title)) title = kind;
            string path = Path.Combine(dir, NextNumber(dir) + "-" + SafeName(title, 60) + ItemExt);

            StringBuilder text = new StringBuilder();
            ItemText.Line(text, "Kind", kind);
            if (attachmentName != null) ItemText.Line(text, "AttachmentName", attachmentName);
            ItemText.Properties(text, item);
            Message message = item as Message;
            if (message != null && message.MimeContent != null && message.MimeContent.Content != null && message.MimeContent.Content.Length > 0)
            {
                File.WriteAllBytes(BaseOf(path) + ".eml", message.MimeContent.Content);
                ItemText.Line(text, "MimeContent", message.MimeContent.Content.Length + " bytes, in the .eml file of the same name");
                if (message.MimeAttachmentNames.Count > 0)
                    ItemText.Line(text, "MimeAttachments", string.Join("; ", message.MimeAttachmentNames.ToArray()));
            }
            if (item.Body != null)
            {
                ItemText.Line(text, "BodyType", ItemText.Format(item.Body.Type));
                ItemText.Line(text, "Body", item.Body.Text ?? "");
            }
            File.WriteAllText(path, text.ToString(), ItemText.Utf8);

            foreach (Attachment attachment in item.Attachments)
                if (attachment != null) AddAttachment(attachment, path);
            return path;
        }

        // ---- attachments ----

        /// <summary>The parent id names an item file or an item attachment's file.</summary>
        internal AttachmentId CreateAttachment(Attachment attachment, string parentId)
        {
            if (attachment == null) throw new ServiceRequestException("The request holds no attachment.");
            string parent = Resolve(parentId);
            if (parent == null || !parent.EndsWith(ItemExt, StringComparison.Ordinal) || !File.Exists(parent))
                throw new ServiceRequestException("The specified object was not found in the store.");
            return new AttachmentId(ToId(AddAttachment(attachment, parent)));
        }

        private string AddAttachment(Attachment attachment, string parentPath)
        {
            string dir = BaseOf(parentPath) + ".attachments";
            Directory.CreateDirectory(dir);
            string path, line;
            ItemAttachment itemAttachment = attachment as ItemAttachment;
            FileAttachment fileAttachment = attachment as FileAttachment;
            if (itemAttachment != null)
            {
                if (itemAttachment.Item == null) throw new ServiceRequestException("The item attachment holds no item.");
                string kind = itemAttachment.Item.GetType().Name;
                string name = string.IsNullOrEmpty(itemAttachment.Name) ? kind : itemAttachment.Name;
                path = WriteItem(itemAttachment.Item, dir, name);
                line = name + " (" + kind + " item, " + Path.GetFileName(path) + ")";
            }
            else if (fileAttachment != null)
            {
                byte[] content = fileAttachment.Content ?? new byte[0];
                string name = SafeName(string.IsNullOrEmpty(fileAttachment.Name) ? "attachment" : fileAttachment.Name, 120);
                path = Path.Combine(dir, name);
                for (int n = 2; File.Exists(path) || Directory.Exists(path); n++)
                    path = Path.Combine(dir, Path.GetFileNameWithoutExtension(name) + " (" + n + ")" + Path.GetExtension(name));
                File.WriteAllBytes(path, content);
                line = fileAttachment.Name + " (" + content.Length + " bytes"
                    + (Path.GetFileName(path) == fileAttachment.Name ? "" : ", file " + Path.GetFileName(path)) + ")";
                if (!string.IsNullOrEmpty(fileAttachment.ContentId)) line += "; ContentId=" + fileAttachment.ContentId;
                if (fileAttachment.IsContactPhoto) line += "; ContactPhoto";
            }
            else
                throw new ServiceRequestException("The attachment kind " + attachment.GetType().Name + " is not supported.");
            File.AppendAllText(parentPath, "Attachment: " + line + "\n", ItemText.Utf8);
            return path;
        }

        // ---- paths and ids ----

        /// <summary>The full path of an id, or null when it lies outside this mailbox.</summary>
        private string Resolve(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            string path;
            try
            {
                path = Path.GetFullPath(Path.Combine(m_root, id.Replace('/', Path.DirectorySeparatorChar)))
                    .TrimEnd(Path.DirectorySeparatorChar);
            }
            catch (Exception)
            {
                return null;
            }
            if (path != m_mailbox && !path.StartsWith(m_mailbox + Path.DirectorySeparatorChar, StringComparison.Ordinal)) return null;
            return path;
        }

        private string ToId(string path)
        {
            // Ids are readable paths relative to the store, so anyone can build one by hand from a
            // folder and file name. Exchange instead issues opaque base64 ids that a client cannot
            // derive.
            return path.Substring(m_root.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
        }

        private static string BaseOf(string itemPath)
        {
            return itemPath.Substring(0, itemPath.Length - ItemExt.Length);
        }

        private static int NextNumber(string dir)
        {
            int max = 0;
            foreach (string file in Directory.GetFiles(dir, "*" + ItemExt))
            {
                string name = Path.GetFileName(file);
                int dash = name.IndexOf('-'), n;
                if (dash > 0 && int.TryParse(name.Substring(0, dash), out n) && n > max) max = n;
            }
            return max + 1;
        }

        /// <summary>A name usable as a file or directory name on Windows and Linux.</summary>
        internal static string SafeName(string name, int maxLength)
        {
            StringBuilder safe = new StringBuilder();
            foreach (char c in name ?? "")
                safe.Append(c < 32 || "\\/:*?\"<>|".IndexOf(c) >= 0 || Array.IndexOf(Path.GetInvalidFileNameChars(), c) >= 0 ? '_' : c);
            string result = safe.ToString().Trim();
            if (result.Length > maxLength) result = result.Substring(0, maxLength).Trim();
            result = result.TrimEnd('.');
            return result.Length == 0 ? "_" : result;
        }
    }

    /// <summary>Writes objects as readable "Name: value" lines.</summary>
    internal static class ItemText
    {
        internal static readonly Encoding Utf8 = new UTF8Encoding(false);
        private static readonly string[] s_written = { "ItemId", "Attachments", "MimeContent", "Body" };

        /// <summary>A value over several lines continues on lines indented by two spaces.</summary>
        internal static void Line(StringBuilder text, string name, string value)
        {
            string[] lines = value.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            text.Append(name).Append(": ").Append(lines[0]).Append('\n');
            for (int i = 1; i < lines.Length; i++) text.Append("  ").Append(lines[i]).Append('\n');
        }

        /// <summary>The set public properties, base class first: no null, empty or MinValue ones.</summary>
        internal static void Properties(StringBuilder text, object obj)
        {
            List<Type> types = new List<Type>();
            for (Type t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType) types.Insert(0, t);
            foreach (Type type in types)
            {
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (property.GetIndexParameters().Length > 0 || Array.IndexOf(s_written, property.Name) >= 0) continue;
                    object value = property.GetValue(obj, null);
                    if (value == null || value is string && ((string)value).Length == 0) continue;
                    if (value is DateTime && (DateTime)value == DateTime.MinValue) continue;
                    IEnumerable list = value as IEnumerable;
                    if (list == null || value is string)
                    {
                        Line(text, property.Name, Format(value));
                        continue;
                    }
                    List<string> parts = new List<string>();
                    bool linePerEntry = false;
                    foreach (object entry in list)
                    {
                        if (entry == null) continue;
                        parts.Add(Format(entry));
                        linePerEntry |= entry is ExtendedProperty || entry is InternetMessageHeader;
                    }
                    if (parts.Count == 0) continue;
                    if (linePerEntry) foreach (string part in parts) Line(text, property.Name, part);
                    else Line(text, property.Name, string.Join("; ", parts.ToArray()));
                }
            }
        }

        internal static string Format(object value)
        {
            if (value == null) return "";
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                string s = date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                return date.Kind == DateTimeKind.Utc ? s + " UTC" : s;
            }
            if (value is Enum)
            {
                // Of names sharing one value, the first declared is used.
                foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
                    if (Equals(field.GetValue(null), value)) return field.Name;
                return value.ToString();
            }
            IFormattable formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }
    }
}
