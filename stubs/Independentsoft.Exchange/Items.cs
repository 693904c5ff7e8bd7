// Stand-in for the Independentsoft.Exchange EWS client library together with the Exchange / Office 365
// server it talks to: no network, everything happens in-process on disk under the folder named by the
// environment variable EWS_STORE (see MailboxStore.cs). This file: the items and their parts.
// Value-type properties are nullable (DateTime ones excepted), so the item file lists only what was set;
// a DateTime left at MinValue counts as not set.

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Independentsoft.Exchange
{
    public class Item
    {
        public ItemId ItemId { get; set; }
        public string Subject { get; set; }
        public Body Body { get; set; }
        public IList<string> Categories { get; private set; } = new List<string>();
        public Importance? Importance { get; set; }
        public Sensitivity? Sensitivity { get; set; }
        public bool? ReminderIsSet { get; set; }
        public int? ReminderMinutesBeforeStart { get; set; }
        public Flag Flag { get; set; }
        public IList<ExtendedProperty> ExtendedProperties { get; private set; } = new List<ExtendedProperty>();
        public IList<Attachment> Attachments { get; private set; } = new List<Attachment>();
    }

    public class Message : Item
    {
        public Message() { }

        /// <summary>Parses the MIME with MimeKit: subject, sender, recipients, body; keeps the MIME.</summary>
        public Message(MimeContent mimeContent)
        {
            MimeContent = mimeContent;
            byte[] bytes = mimeContent == null ? null : mimeContent.Content;
            if (bytes == null || bytes.Length == 0 || Encoding.ASCII.GetString(bytes).Trim().Length == 0)
                return;
            MimeKit.MimeMessage mime;
            try
            {
                using (MemoryStream stream = new MemoryStream(bytes))
                    mime = MimeKit.MimeMessage.Load(stream);
            }
            catch (Exception)
            {
                return; // not parseable: kept as MIME only
            }
            if (!string.IsNullOrEmpty(mime.Subject)) Subject = mime.Subject;
            foreach (MimeKit.MailboxAddress a in mime.From.Mailboxes) { From = new Mailbox(a.Address, a.Name); break; }
            foreach (MimeKit.MailboxAddress a in mime.To.Mailboxes) ToRecipients.Add(new Mailbox(a.Address, a.Name));
            foreach (MimeKit.MailboxAddress a in mime.Cc.Mailboxes) CcRecipients.Add(new Mailbox(a.Address, a.Name));
            foreach (MimeKit.MailboxAddress a in mime.Bcc.Mailboxes) BccRecipients.Add(new Mailbox(a.Address, a.Name));
            if (mime.HtmlBody != null) Body = new Body(mime.HtmlBody, BodyType.HTML);
            else if (mime.TextBody != null) Body = new Body(mime.TextBody, BodyType.PlainText);
            foreach (MimeKit.MimeEntity part in mime.Attachments)
            {
                string name = part.ContentDisposition != null ? part.ContentDisposition.FileName : null;
                if (string.IsNullOrEmpty(name) && part.ContentType != null) name = part.ContentType.Name;
                MimeKit.MessagePart attached = part as MimeKit.MessagePart;
                if (string.IsNullOrEmpty(name) && attached != null && attached.Message != null) name = attached.Message.Subject + ".eml";
                MimeAttachmentNames.Add(string.IsNullOrEmpty(name) ? "(unnamed " + part.ContentType.MimeType + ")" : name);
            }
        }

        public Mailbox From { get; set; }
        public IList<Mailbox> ToRecipients { get; private set; } = new List<Mailbox>();
        public IList<Mailbox> CcRecipients { get; private set; } = new List<Mailbox>();
        public IList<Mailbox> BccRecipients { get; private set; } = new List<Mailbox>();
        public bool? IsRead { get; set; }
        public IList<MessageFlag> MessageFlags { get; private set; } = new List<MessageFlag>();
        public DateTime DeferredDeliveryTime { get; set; }
        public DateTime DeferredSendTime { get; set; }
        public string FlagRequest { get; set; }
        public FlagStatus? FlagStatus { get; set; }
        public FlagIcon? FlagIcon { get; set; }
        public DateTime FlagCompleteTime { get; set; }
        public IList<InternetMessageHeader> InternetMessageHeaders { get; private set; } = new List<InternetMessageHeader>();
        public MimeContent MimeContent { get; set; }

        internal readonly List<string> MimeAttachmentNames = new List<string>();
    }

    public class Appointment : Item
    {
        public bool? IsAllDayEvent { get; set; }
        public string Location { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public TimeZoneDefinition StartTimeZone { get; set; }
        public TimeZoneDefinition EndTimeZone { get; set; }
        public TimeZone MeetingTimeZone { get; set; }
        public BusyStatus? BusyStatus { get; set; }
        public bool? IsResponseRequested { get; set; }
        public bool? ReminderOverrideDefault { get; set; }
        public bool? ReminderPlaySound { get; set; }
        public string ReminderSoundFile { get; set; }
        public DateTime ReminderDueBy { get; set; }
        /// <summary>The recurrence as text, as the source wrote it.</summary>
        public string RecurrencePattern { get; set; }
        public Recurrence Recurrence { get; set; }
        public IList<Attendee> RequiredAttendees { get; private set; } = new List<Attendee>();
        public IList<Attendee> OptionalAttendees { get; private set; } = new List<Attendee>();
    }

    public class Contact : Item
    {
        public string FileAs { get; set; }
        public string Title { get; set; }
        public string GivenName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string Generation { get; set; }
        public string Nickname { get; set; }
        public Gender? Gender { get; set; }
        public DateTime Birthday { get; set; }
        public DateTime WeddingAnniversary { get; set; }
        public string SpouseName { get; set; }
        public IList<string> Children { get; private set; } = new List<string>();
        public string CompanyName { get; set; }
        public IList<string> Companies { get; private set; } = new List<string>();
        public string Department { get; set; }
        public string JobTitle { get; set; }
        public string Profession { get; set; }
        public string Manager { get; set; }
        public string AssistantName { get; set; }
        public string OfficeLocation { get; set; }
        public string Email1Address { get; set; }
        public string Email1DisplayName { get; set; }
        public string Email1DisplayAs { get; set; }
        public string Email1Type { get; set; }
        public string Email2Address { get; set; }
        public string Email2DisplayName { get; set; }
        public string Email2DisplayAs { get; set; }
        public string Email2Type { get; set; }
        public string Email3Address { get; set; }
        public string Email3DisplayName { get; set; }
        public string Email3DisplayAs { get; set; }
        public string Email3Type { get; set; }
        public string InstantMessengerAddress1 { get; set; }
        public string BusinessHomePage { get; set; }
        public string PrimaryPhone { get; set; }
        public string BusinessPhone { get; set; }
        public string BusinessPhone2 { get; set; }
        public string BusinessFax { get; set; }
        public string HomePhone { get; set; }
        public string HomePhone2 { get; set; }
        public string HomeFax { get; set; }
        public string MobilePhone { get; set; }
        public string CarPhone { get; set; }
        public string CallbackPhone { get; set; }
        public string RadioPhone { get; set; }
        public string Pager { get; set; }
        public string OtherPhone { get; set; }
        public string OtherFax { get; set; }
        public string AssistantPhone { get; set; }
        public SelectedMailingAddress? SelectedMailingAddress { get; set; }
        public string BusinessAddress { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string HomeAddress { get; set; }
        public string HomeAddressStreet { get; set; }
        public string HomeAddressCity { get; set; }
        public string HomeAddressState { get; set; }
        public string HomeAddressPostalCode { get; set; }
        public string HomeAddressCountry { get; set; }
        public string OtherAddress { get; set; }
        public string OtherAddressStreet { get; set; }
        public string OtherAddressCity { get; set; }
        public string OtherAddressState { get; set; }
        public string OtherAddressPostalCode { get; set; }
        public string OtherAddressCountry { get; set; }
    }

    public class DistributionList : Item
    {
        public string DisplayName { get; set; }
        public IList<DistributionListMember> Members { get; private set; } = new List<DistributionListMember>();
    }

    public class Task : Item
    {
        public string Owner { get; set; }
        public TaskStatus? Status { get; set; }
        public Priority? Priority { get; set; }
        public double? PercentComplete { get; set; }
        public bool? IsTeamTask { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime CommonStartDate { get; set; }
        public DateTime CommonEndDate { get; set; }
        public IList<string> Companies { get; private set; } = new List<string>();
        public DateTime ReminderTime { get; set; }
        public bool? ReminderPlaySound { get; set; }
        public string ReminderSoundFile { get; set; }
        public TaskRecurrence Recurrence { get; set; }
    }

    public class Journal : Item
    {
        public string Type { get; set; }
        public string TypeDescription { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int? Duration { get; set; }
        public bool? IsPrivate { get; set; }
        public IList<string> Companies { get; private set; } = new List<string>();
        public IList<string> Contacts { get; private set; } = new List<string>();
    }

    public class Note : Item
    {
        public NoteColor? Color { get; set; }
    }

    public class Body
    {
        /// <summary>Without a type the text is plain text.</summary>
        public Body(string text) : this(text, BodyType.PlainText) { }
        public Body(string text, BodyType type) { Text = text; Type = type; }
        public string Text { get; set; }
        public BodyType Type { get; set; }
    }

    public class Mailbox
    {
        public Mailbox() { }
        public Mailbox(string emailAddress) { EmailAddress = emailAddress; }
        public Mailbox(string emailAddress, string name) { EmailAddress = emailAddress; Name = name; }
        public string EmailAddress { get; set; }
        public string Name { get; set; }
        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? (EmailAddress ?? "") : Name + " <" + EmailAddress + ">";
        }
    }

    public class EmailAddress
    {
        public string Address { get; set; }
        public string Name { get; set; }
    }

    public class Attendee
    {
        public Attendee(string emailAddress) { Mailbox = new Mailbox(emailAddress); }
        public Mailbox Mailbox { get; set; }
        public override string ToString() { return Mailbox == null ? "" : Mailbox.ToString(); }
    }

    public class DistributionListMember
    {
        public DistributionListMember(Mailbox member) { Member = member; }
        public Mailbox Member { get; set; }
        public override string ToString() { return Member == null ? "" : Member.ToString(); }
    }

    /// <summary>Built by the engine but never filled or sent.</summary>
    public class Category { }

    /// <summary>Built by the engine but never filled or sent.</summary>
    public class Reminder { }

    public class Flag
    {
        public FlagStatus? Status { get; set; }
        public DateTime DueDate { get; set; }
        public override string ToString()
        {
            return ItemText.Format(Status) + (DueDate == DateTime.MinValue ? "" : ", due " + ItemText.Format(DueDate));
        }
    }

    /// <summary>A MAPI property, known here by its name.</summary>
    public class MapiPropertyTag
    {
        public MapiPropertyTag(string name) { Name = name; }
        public string Name { get; private set; }
        public override string ToString() { return Name; }

        public static readonly MapiPropertyTag PR_CLIENT_SUBMIT_TIME = new MapiPropertyTag("PR_CLIENT_SUBMIT_TIME");
        public static readonly MapiPropertyTag PR_MESSAGE_DELIVERY_TIME = new MapiPropertyTag("PR_MESSAGE_DELIVERY_TIME");
        public static readonly MapiPropertyTag PR_DEFERRED_DELIVERY_TIME = new MapiPropertyTag("PR_DEFERRED_DELIVERY_TIME");
        public static readonly MapiPropertyTag PR_DEFERRED_SEND_TIME = new MapiPropertyTag("PR_DEFERRED_SEND_TIME");
        public static readonly MapiPropertyTag PR_FORM_CATEGORY = new MapiPropertyTag("PR_FORM_CATEGORY");
        public static readonly MapiPropertyTag PR_CAL_REMINDER_NEXT_TIME = new MapiPropertyTag("PR_CAL_REMINDER_NEXT_TIME");
    }

    public class ExtendedProperty
    {
        public ExtendedProperty(MapiPropertyTag tag, object value) { Tag = tag; Value = value; }
        public MapiPropertyTag Tag { get; set; }
        public object Value { get; set; }
        public override string ToString() { return Tag + " = " + ItemText.Format(Value); }
    }

    public class InternetMessageHeader
    {
        public InternetMessageHeader(string name, string value) { Name = name; Value = value; }
        public string Name { get; set; }
        public string Value { get; set; }
        public override string ToString() { return Name + ":" + Value; }
    }

    public class MimeContent
    {
        /// <summary>MIME text (as Chilkat.Email.GetMime returns it), kept as UTF-8 bytes.</summary>
        public MimeContent(string mime) { Content = Encoding.UTF8.GetBytes(mime ?? ""); }
        public MimeContent(byte[] content) { Content = content ?? new byte[0]; }
        public byte[] Content { get; set; }
    }

    public class TimeZone
    {
        public TimeZone(StandardTimeZone standardTimeZone) { StandardTimeZone = standardTimeZone; }
        public StandardTimeZone StandardTimeZone { get; set; }
        public override string ToString() { return StandardTimeZone.ToString(); }
    }

    /// <summary>A time zone the server knows (built from the machine's System.TimeZoneInfo list).</summary>
    public class TimeZoneDefinition
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public override string ToString() { return Name == Id ? Name : Name + " [" + Id + "]"; }
    }

    public abstract class Attachment
    {
        public string Name { get; set; }
    }

    public class FileAttachment : Attachment
    {
        public FileAttachment(byte[] content, string name) { Content = content; Name = name; }
        public byte[] Content { get; set; }
        public string ContentId { get; set; }
        public bool IsContactPhoto { get; set; }
    }

    public class ItemAttachment : Attachment
    {
        /// <summary>The name starts as the item's subject (null when it has none).</summary>
        public ItemAttachment(Item item) { Item = item; Name = item == null ? null : item.Subject; }
        public Item Item { get; set; }
    }
}
