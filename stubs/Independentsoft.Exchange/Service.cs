// Stand-in for the Independentsoft.Exchange EWS client library together with the Exchange / Office 365
// server it talks to: no network, everything happens in-process on disk under the folder named by the
// environment variable EWS_STORE (see MailboxStore.cs). This file: the Service (the calls the engine
// makes), folders, ids, responses and the exception.

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// One EWS endpoint. The URL is not contacted: every call reads EWS_STORE and accounts.txt,
    /// checks the credential (401 on a mismatch) and acts on the mailbox directory of the
    /// impersonated identity, or of the logged-on account when there is none.
    /// </summary>
    public class Service
    {
        private readonly NetworkCredential m_credential;

        public Service(string url, NetworkCredential credential)
        {
            Url = url;
            m_credential = credential;
            RequestServerVersion = RequestServerVersion.Exchange2013;
        }

        public string Url { get; private set; }
        public RequestServerVersion RequestServerVersion { get; set; }
        public Identity ExchangeImpersonation { get; set; }

        public FindFolderResponse FindFolder(StandardFolder parent, FolderQueryTraversal traversal)
        {
            return Run("FindFolder", s => new FindFolderResponse(s.FindFolders(s.StandardDir(parent), traversal == FolderQueryTraversal.Deep)));
        }

        public FindFolderResponse FindFolder(FolderId parent, FolderQueryTraversal traversal)
        {
            return Run("FindFolder", s => new FindFolderResponse(s.FindFolders(s.FolderDir(parent), traversal == FolderQueryTraversal.Deep)));
        }

        /// <summary>Throws ServiceRequestException when the id names no folder of this mailbox.</summary>
        public Folder GetFolder(FolderId folderId)
        {
            return Run("GetFolder", s => s.LoadFolder(s.FolderDir(folderId)));
        }

        /// <summary>The property paths only narrow what a server would send; the whole folder is returned.</summary>
        public Folder GetFolder(FolderId folderId, IList<PropertyPath> propertyPaths)
        {
            return GetFolder(folderId);
        }

        public FolderId CreateFolder(Folder folder, FolderId parent)
        {
            return Run("CreateFolder", s => s.CreateFolder(folder, s.FolderDir(parent)));
        }

        public FolderId CreateFolder(Folder folder, StandardFolder parent)
        {
            return Run("CreateFolder", s => s.CreateFolder(folder, s.StandardDir(parent)));
        }

        public FolderId CreateFolder(string displayName, FolderId parent)
        {
            return CreateFolder(new Folder(displayName), parent);
        }

        public FolderId CreateFolder(string displayName, StandardFolder parent)
        {
            return CreateFolder(new Folder(displayName), parent);
        }

        public ItemId CreateItem(Item item, FolderId folderId)
        {
            return Run("CreateItem", s => s.CreateItem(item, s.FolderDir(folderId)));
        }

        public ItemId CreateItem(Item item, StandardFolder folder)
        {
            return Run("CreateItem", s => s.CreateItem(item, s.StandardDir(folder)));
        }

        /// <summary>Returns an ItemInfoResponse whose Items[0].ItemId is the moved item's new id.</summary>
        public Response MoveItem(ItemId itemId, FolderId destination)
        {
            return Run<Response>("MoveItem", s =>
            {
                ItemId moved = s.MoveItem(itemId, s.FolderDir(destination));
                ItemInfoResponse response = new ItemInfoResponse();
                response.Items.Add(new Item { ItemId = moved });
                return response;
            });
        }

        /// <summary>The parent is an item, or an item attachment (its id may come wrapped in an ItemId).</summary>
        public AttachmentId CreateAttachment(Attachment attachment, ItemId parent)
        {
            return Run("CreateAttachment", s => s.CreateAttachment(attachment, parent == null ? null : parent.Id));
        }

        /// <summary>The parent id string names an item or an item attachment.</summary>
        public AttachmentId CreateAttachment(Attachment attachment, string parentId)
        {
            return Run("CreateAttachment", s => s.CreateAttachment(attachment, parentId));
        }

        /// <summary>The time zones of this machine (System.TimeZoneInfo), as the server's list.</summary>
        public GetServerTimeZonesResponse GetServerTimeZones()
        {
            return Run("GetServerTimeZones", s =>
            {
                GetServerTimeZonesResponse response = new GetServerTimeZonesResponse();
                IList<TimeZoneInfo> zones;
                try { zones = TimeZoneInfo.GetSystemTimeZones(); }
                catch (Exception) { zones = new List<TimeZoneInfo>(); }
                if (zones.Count == 0) zones = new List<TimeZoneInfo> { TimeZoneInfo.Utc, TimeZoneInfo.Local };
                foreach (TimeZoneInfo zone in zones)
                {
                    // Windows names read "(UTC+05:30) Chennai, Kolkata, ..."; Mono gives only an
                    // abbreviation ("IST"), so there the name is built as "(UTC+05:30) Asia/Kolkata (IST)".
                    string name = zone.DisplayName ?? "";
                    if (!name.StartsWith("("))
                    {
                        TimeSpan offset = zone.BaseUtcOffset;
                        name = "(UTC" + (offset < TimeSpan.Zero ? "-" : "+") + offset.Duration().ToString("hh\\:mm") + ") " + zone.Id
                            + (name.Length > 0 && name != zone.Id ? " (" + name + ")" : "");
                    }
                    response.TimeZoneDefinitions.Add(new TimeZoneDefinition { Id = zone.Id, Name = name });
                }
                return response;
            });
        }

        private T Run<T>(string operation, Func<StoreSession, T> call)
        {
            try
            {
                return call(StoreSession.Open(m_credential, ExchangeImpersonation));
            }
            catch (ServiceRequestException e)
            {
                if (e.RequestBody == null) e.RequestBody = operation;
                throw;
            }
            catch (IOException e)
            {
                throw new ServiceRequestException("The request failed. " + e.Message, e.Message, operation);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new ServiceRequestException("The request failed. " + e.Message, e.Message, operation);
            }
        }
    }

    /// <summary>The mailbox to act on: an SMTP address or a user name from accounts.txt.</summary>
    public class Identity
    {
        public Identity(string name) { Name = name; }
        public string Name { get; set; }
    }

    public class ServiceRequestException : Exception
    {
        public ServiceRequestException(string message) : this(message, message, null) { }
        public ServiceRequestException(string message, string faultString, string requestBody) : base(message)
        {
            FaultString = faultString;
            RequestBody = requestBody;
        }
        public string FaultString { get; set; }
        /// <summary>Here: the name of the operation that failed.</summary>
        public string RequestBody { get; set; }
    }

    /// <summary>Folder ids, item ids and attachment ids are paths relative to EWS_STORE, with '/'.</summary>
    public class FolderId
    {
        public FolderId(string id) { Id = id; }
        public string Id { get; set; }
        public override string ToString() { return Id; }
    }

    public class ItemId
    {
        public ItemId() { }
        public ItemId(string id) { Id = id; }
        public string Id { get; set; }
        public override string ToString() { return Id; }
    }

    public class AttachmentId
    {
        public AttachmentId(string id) { Id = id; }
        public string Id { get; set; }
        public override string ToString() { return Id; }
    }

    public class PropertyPath
    {
        public PropertyPath(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public static class FolderPropertyPath
    {
        public static readonly PropertyPath FolderId = new PropertyPath("FolderId");
    }

    /// <summary>A folder: a directory whose ".folder" file holds its class and display name.</summary>
    public class Folder
    {
        public Folder() { FolderClassName = "IPF.Note"; }
        public Folder(string displayName) : this() { DisplayName = displayName; }
        public Folder(string displayName, FolderClass folderClass) : this(displayName)
        {
            FolderClassName = folderClass == FolderClass.JournalFolder ? "IPF.Journal" : "IPF.Note";
        }

        public FolderId FolderId { get; set; }
        public string DisplayName { get; set; }
        /// <summary>IPF.Note, IPF.Appointment, IPF.Contact, IPF.Task, IPF.Journal or IPF.StickyNote.</summary>
        public string FolderClassName { get; set; }
    }

    public class CalendarFolder : Folder
    {
        public CalendarFolder(string displayName) : base(displayName) { FolderClassName = "IPF.Appointment"; }
    }

    public class ContactsFolder : Folder
    {
        public ContactsFolder(string displayName) : base(displayName) { FolderClassName = "IPF.Contact"; }
    }

    public class TasksFolder : Folder
    {
        public TasksFolder(string displayName) : base(displayName) { FolderClassName = "IPF.Task"; }
    }

    public class Response { }

    public class ItemInfoResponse : Response
    {
        public IList<Item> Items { get; private set; } = new List<Item>();
    }

    public class FindFolderResponse : Response
    {
        public FindFolderResponse(IList<Folder> folders) { Folders = folders; }
        public IList<Folder> Folders { get; private set; }
    }

    public class GetServerTimeZonesResponse : Response
    {
        public IList<TimeZoneDefinition> TimeZoneDefinitions { get; private set; } = new List<TimeZoneDefinition>();
    }
}
