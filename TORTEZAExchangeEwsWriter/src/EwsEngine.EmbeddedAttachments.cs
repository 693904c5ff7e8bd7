/*
 * Writes a message's attachments to Exchange through the Independentsoft EWS client, including
 * items nested inside other items as attachments. addEmbededAttachment handles one attachment. It
 * sends a plain file as raw bytes. For an embedded item, it converts the item to its EWS type,
 * creates it as an item attachment and then creates the item's own files below it. Embedded
 * children are passed to addAttachment, which nests them under the new attachment id and calls
 * addEmbededAttachment again for each of their children, so the two methods recurse until the
 * nesting runs out. They share the m_RetryCount field: addAttachment resets it to 1 before each
 * child, and addEmbededAttachment's catch handler reads it to allow one retry after a server-busy
 * error.
 */
using System;
using System.Runtime.CompilerServices;
using Independentsoft.Exchange;
using Logger;

namespace TORTEZA.ExchangeEwsWriter
{
 internal partial class EwsEngine
  {
        /// <summary>
        /// Creates an attachment on the given Exchange item, including embedded
        /// contacts, appointments, notes, journals, tasks, mails and distribution lists
        /// together with their own attachments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void addEmbededAttachment(Independentsoft.Exchange.ItemId p_ItemId, TORTEZA.SysMessagingItems.Attachment p_attachment, AttachmentId ID)
        {

            // Both are declared outside the try and stay null until a case assigns them;
            // fileAttachment is reassigned on each loop pass that has file bytes.
            FileAttachment fileAttachment = null;
            ItemAttachment itemAttachment = null;

            // Conversion, creation and recursion all run inside this try, so failures are logged
            // in the catch handler below and are not thrown to the caller.
            try
            {
                // IsEmbeded decides between wrapping a converted item in an ItemAttachment and
                // sending the attachment's raw bytes as a file.
                if (p_attachment.IsEmbeded)
                {
                    // GetType().ToString() gives the namespace-qualified class name, lowercased
                    // here to match the literals. Only an exact runtime type matches, so a
                    // subclass or any other type falls through with no case: nothing is created
                    // and no error is raised.
                    switch (p_attachment.EmbeddedMessage.GetType().ToString().ToLower())

                    {
                        case "torteza.sysmessagingitems.contactitem":
                            // The cast cannot fail here, because the case label has already
                            // matched the runtime type name.
                            var objItemContact = (TORTEZA.SysMessagingItems.ContactItem)p_attachment.EmbeddedMessage;
                            Contact contact = convertContactItemToEwsContact(objItemContact);
                            itemAttachment = new ItemAttachment(contact);
                            // A null name is replaced with the literal "No Name" before creation,
                            // so every item attachment from this method carries a name.
                            if (itemAttachment.Name == null)
                            {
                                itemAttachment.Name = "No Name";

                            }
                            // The parameter ID is overwritten with the id of the attachment just
                            // created, and the files below are created under it. The caller's
                            // variable is not changed, but the catch handler's retry passes on
                            // this reassigned value.
                            ID = m_services.CreateAttachment(itemAttachment, p_ItemId);
                            // Both the converted contact's Attachments and the source contact's
                            // Attachments must be non-null. Only the source list is read in the
                            // loop.
                            if (contact.Attachments != null)
                            {
                                if (objItemContact.Attachments != null)
                                {
                                    foreach (TORTEZA.SysMessagingItems.Attachment objAttachItem in objItemContact.Attachments)
                                    {
                                        string str = objAttachItem.FileName;
                                        // Plain files are created directly below the new
                                        // attachment. Embedded children go to addAttachment with
                                        // ID, which nests a further item attachment under it.
                                        if (objAttachItem != null && !objAttachItem.IsEmbeded)
                                        {
                                            // A plain file with no byte array is skipped by
                                            // continue, without creating anything or logging.
                                            if (objAttachItem.AsArray != null)
                                                fileAttachment = new Independentsoft.Exchange.FileAttachment(objAttachItem.AsArray, objAttachItem.FileName);
                                            else continue;
                                            // In this case and in the appointment, note, journal
                                            // and task cases, ContentId is copied only when one
                                            // exists. The mail and distribution list cases assign
                                            // it unconditionally.
                                            if (objAttachItem.ContentID != null)
                                                fileAttachment.ContentId = objAttachItem.ContentID;
                                            // The contact-photo flag is only switched on, never
                                            // explicitly set to false.
                                            if (objAttachItem.AttachmentContactPhoto)
                                                fileAttachment.IsContactPhoto = true;
                                            // The parent is the new item attachment's id string,
                                            // not p_ItemId, so the file ends up inside the
                                            // embedded contact.
                                            m_services.CreateAttachment(fileAttachment, ID.ToString());
                                        }
                                        else
                                            addAttachment(ID, objAttachItem);
                                    }
                                }
                            }
                            break;
                        // Appointments follow the contact pattern step for step: convert, wrap,
                        // default the name, create, then add child files or nested items under the
                        // new id.
                        case "torteza.sysmessagingitems.appointmentitem":
                            var objItemAppt = (TORTEZA.SysMessagingItems.AppointmentItem)p_attachment.EmbeddedMessage;
                            Appointment appointment = convertCalenderItemToEwsCalender(objItemAppt);
                            itemAttachment = new ItemAttachment(appointment);
                            if (itemAttachment.Name == null)
                            {
                                itemAttachment.Name = "No Name";

                            }
                            // The new id replaces ID again, so the appointment's children below
                            // are attached to the appointment itself.
                            ID = m_services.CreateAttachment(itemAttachment, p_ItemId);
                            if (appointment.Attachments != null)
                            {
                                if (objItemAppt.Attachments != null)
                                {
                                    foreach (TORTEZA.SysMessagingItems.Attachment objAttachItem in objItemAppt.Attachments)
                                    {
                                        string str = objAttachItem.FileName;
                                        if (objAttachItem != null && !objAttachItem.IsEmbeded)
                                        {
                                            if (objAttachItem.AsArray != null)
                                                fileAttachment = new Independentsoft.Exchange.FileAttachment(objAttachItem.AsArray, objAttachItem.FileName);
                                            else continue;
                                            if (objAttachItem.ContentID != null)
                                                fileAttachment.ContentId = objAttachItem.ContentID;
                                            if (objAttachItem.AttachmentContactPhoto)
                                                fileAttachment.IsContactPhoto = true;
                                            // Appointment files are created under the appointment
                                            // attachment's id, as in the contact case.
                                            m_services.CreateAttachment(fileAttachment, ID.ToString());
                                        }
                                        else
                                            addAttachment(ID, objAttachItem);
                                    }
                                }
                            }
                            break;
                        // Notes use the same sequence with the note converter; the converted
                        // note's Attachments must also be non-null for children to be written.
                        case "torteza.sysmessagingitems.noteitem":
                            var objItemNote = (TORTEZA.SysMessagingItems.NoteItem)p_attachment.EmbeddedMessage;
                            Note note = convertNoteItemToEwsNotes(objItemNote);
                            itemAttachment = new ItemAttachment(note);
                            if (itemAttachment.Name == null)
                            {
                                itemAttachment.Name = "No Name";

                            }
                            // From here on, ID refers to the note attachment.
                            ID = m_services.CreateAttachment(itemAttachment, p_ItemId);
                            if (note.Attachments != null)
                            {
                                if (objItemNote.Attachments != null)
                                {
                                    foreach (TORTEZA.SysMessagingItems.Attachment objAttachItem in objItemNote.Attachments)
                                    {
                                        string str = objAttachItem.FileName;
                                        if (objAttachItem != null && !objAttachItem.IsEmbeded)
                                        {
                                            if (objAttachItem.AsArray != null)
                                                fileAttachment = new Independentsoft.Exchange.FileAttachment(objAttachItem.AsArray, objAttachItem.FileName);
                                            else continue;
                                            if (objAttachItem.ContentID != null)
                                                fileAttachment.ContentId = objAttachItem.ContentID;
                                            if (objAttachItem.AttachmentContactPhoto)
                                                fileAttachment.IsContactPhoto = true;
                                            m_services.CreateAttachment(fileAttachment, ID.ToString());
                                        }
                                        else
                                            addAttachment(ID, objAttachItem);
                                    }
                                }
                            }
                            break;
                        // Journals repeat the same sequence with the journal converter and the
                        // same two-list guard before children are written.
                        case "torteza.sysmessagingitems.journalitem":
                            var objItemJournal = (TORTEZA.SysMessagingItems.JournalItem)p_attachment.EmbeddedMessage;
                            Journal journal = convertJournalItemToEwsJournal(objItemJournal);
                            itemAttachment = new ItemAttachment(journal);
                            if (itemAttachment.Name == null)
                            {
                                itemAttachment.Name = "No Name";

                            }
                            // ID now points at the journal attachment for the child loop.
                            ID = m_services.CreateAttachment(itemAttachment, p_ItemId);
                            if (journal.Attachments != null)
                            {
                                if (objItemJournal.Attachments != null)
                                {
                                    foreach (TORTEZA.SysMessagingItems.Attachment objAttachItem in objItemJournal.Attachments)
                                    {
                                        string str = objAttachItem.FileName;
                                        if (objAttachItem != null && !objAttachItem.IsEmbeded)
                                        {
                                            if (objAttachItem.AsArray != null)
                                                fileAttachment = new Independentsoft.Exchange.FileAttachment(objAttachItem.AsArray, objAttachItem.FileName);
                                            else continue;
                                            if (objAttachItem.ContentID != null)
                                                fileAttachment.ContentId = objAttachItem.ContentID;
                                            if (objAttachItem.AttachmentContactPhoto)
                                                fileAttachment.IsContactPhoto = true;
                                            m_services.CreateAttachment(fileAttachment, ID.ToString());
                                        }
                                        else
                                            addAttachment(ID, objAttachItem);
                                    }
                                }
                            }
                            break;
                        // Tasks repeat the same sequence with the task converter.
                        case "torteza.sysmessagingitems.taskitem":
                            var objItemTask = (TORTEZA.SysMessagingItems.TaskItem)p_attachment.EmbeddedMessage;
                            Task task = convertTaskItemToEwsTask(objItemTask);
                            itemAttachment = new ItemAttachment(task);
                            if (itemAttachment.Name == null)
                            {
                                itemAttachment.Name = "No Name";

                            }
                            // ID now points at the task attachment, so task files and nested items
                            // go beneath it.
                            ID = m_services.CreateAttachment(itemAttachment, p_ItemId);
                            if (task.Attachments != null)
                            {
                                if (objItemTask.Attachments != null)
                                {
                                    foreach (TORTEZA.SysMessagingItems.Attachment objAttachItem in objItemTask.Attachments)
                                    {
                                        string str = objAttachItem.FileName;
                                        if (objAttachItem != null && !objAttachItem.IsEmbeded)
                                        {
                                            if (objAttachItem.AsArray != null)
                                                fileAttachment = new Independentsoft.Exchange.FileAttachment(objAttachItem.AsArray, objAttachItem.FileName);
                                            else continue;
                                            if (objAttachItem.ContentID != null)
                                                fileAttachment.ContentId = objAttachItem.ContentID;
                                            if (objAttachItem.AttachmentContactPhoto)
                                                fileAttachment.IsContactPhoto = true;
                                            m_services.CreateAttachment(fileAttachment, ID.ToString());
                                        }
                                        else
                                            addAttachment(ID, objAttachItem);
                                    }
                                }
                            }
                            break;
                        // Mail differs from the cases above in three ways: it marks the message
                        // read, it checks only the source attachment list, and it copies ContentId
                        // without a null test.
                        case "torteza.sysmessagingitems.mail":
                            var objItemMail = (TORTEZA.SysMessagingItems.Mail)p_attachment.EmbeddedMessage;
                            Independentsoft.Exchange.Message message = convertGenericMessageToMessage(objItemMail);
                            // The IsRead flag is added before wrapping, so the embedded copy is
                            // stored as read. The mail case in addAttachment does not add this
                            // flag.
                            message.MessageFlags.Add(Independentsoft.Exchange.MessageFlag.IsRead);
                            itemAttachment = new ItemAttachment(message);
                            if (itemAttachment.Name == null)
                            {
                                itemAttachment.Name = "No Name";

                            }
                            // ID becomes the mail attachment's id, and the mail's own files are
                            // created under it.
                            ID = m_services.CreateAttachment(itemAttachment, p_ItemId);
                            // Only the source mail's attachment list is tested here; the converted
                            // message's list is not consulted, unlike in the earlier cases.
                            if (objItemMail.Attachments != null)
                            {
                                if (objItemMail.Attachments != null)
                                {
                                    foreach (TORTEZA.SysMessagingItems.Attachment objAttachItem in objItemMail.Attachments)
                                    {
                                        string str = objAttachItem.FileName;
                                        if (objAttachItem != null && !objAttachItem.IsEmbeded)
                                        {
                                            if (objAttachItem.AsArray != null)
                                                fileAttachment = new Independentsoft.Exchange.FileAttachment(objAttachItem.AsArray, objAttachItem.FileName);
                                            else continue;
                                            // ContentId is assigned even when it is null, and no
                                            // contact-photo flag is set in this case.
                                            fileAttachment.ContentId = objAttachItem.ContentID;
                                            m_services.CreateAttachment(fileAttachment, ID.ToString());
                                        }
                                        else
                                            addAttachment(ID, objAttachItem);
                                    }
                                }
                            }
                            break;
                        // Distribution lists follow the mail variant: the name is defaulted, only
                        // the source list is tested, and ContentId is copied without a check.
                        case "torteza.sysmessagingitems.distlistitem":
                            var objItemContactGroup = (TORTEZA.SysMessagingItems.DistListItem)p_attachment.EmbeddedMessage;
                            DistributionList distlist = convertDistListItemToEwsContactGroup(objItemContactGroup);
                            itemAttachment = new ItemAttachment(distlist);
                            if (itemAttachment.Name == null)
                            {
                                itemAttachment.Name = "No Name";

                            }
                            // ID becomes the distribution list attachment's id for its children.
                            ID = m_services.CreateAttachment(itemAttachment, p_ItemId);
                            if (objItemContactGroup.Attachments != null)
                            {
                                if (objItemContactGroup.Attachments != null)
                                {
                                    foreach (TORTEZA.SysMessagingItems.Attachment objAttachItem in objItemContactGroup.Attachments)
                                    {
                                        string str = objAttachItem.FileName;
                                        if (objAttachItem != null && !objAttachItem.IsEmbeded)
                                        {
                                            if (objAttachItem.AsArray != null)
                                                fileAttachment = new Independentsoft.Exchange.FileAttachment(objAttachItem.AsArray, objAttachItem.FileName);
                                            else continue;
                                            // As in the mail case, a null ContentID is passed
                                            // through unchanged.
                                            fileAttachment.ContentId = objAttachItem.ContentID;
                                            m_services.CreateAttachment(fileAttachment, ID.ToString());
                                        }
                                        else
                                            addAttachment(ID, objAttachItem);
                                    }
                                }
                            }
                            // An embedded type with no matching case leaves ID unchanged and
                            // creates nothing.
                            break;
                    }
                }
                else
                {
                    // A plain file is created under ID, and p_ItemId is not used on this path.
                    fileAttachment = new FileAttachment(p_attachment.AsArray, p_attachment.FileName);
                    // ContentId is copied as is, including null. AsArray and FileName go straight
                    // into the file attachment.
                    fileAttachment.ContentId = p_attachment.ContentID;
                    // For a plain top-level file, the caller-supplied ID is the parent.
                    m_services.CreateAttachment(fileAttachment, ID.ToString());
                }
            }           

            catch (Exception ex)
            {
                // The message and the stack trace are written as two separate log entries under
                // the same class and method name.
                m_objLogFile.LogError("EwsEngine", "addEmbededAttachment", ex.Message);
                m_objLogFile.LogError("EwsEngine", "addEmbededAttachment", ex.StackTrace);

                // Only an exception whose message contains this exact server-busy text leads to a
                // wait. Every other error is logged above and then dropped.
                if (ex.Message.Contains("The server cannot service this request right now. Try again later."))
                {
                    //Wait 1 min
                    System.Threading.Thread.Sleep(60000);

                    // A retry happens only when the shared counter is exactly 1. Example: the
                    // counter is 1 and the server is busy, so the method waits 60 s, the counter
                    // becomes 2 and the method runs again. If that run also hits a busy server,
                    // its own catch waits another 60 s, sees 2 and stops.
                    if (m_RetryCount == 1)
                    {
                        try
                        {
                            // The counter is raised before the recursive call, so the nested catch
                            // handler sees 2 and does not retry a second time.
                            m_RetryCount++;

                            m_objLogFile.LogError("EwsEngine", "addEmbededAttachment", "==========TRYING AGAIN=========");
                            // The retry runs the whole method again from the top with the same
                            // item id, attachment and current ID, so the steps before the failure
                            // are repeated as well.
                            addEmbededAttachment(p_ItemId, p_attachment, ID);
                        }
                        catch (Exception)
                        {


                        }
                    }
                }
            }


        }


        /// <summary>
        /// Creates an embedded item attachment below an existing attachment
        /// and adds the embedded item's own attachments to it.
        /// </summary>
        /// <param name="p_attachID"></param>
        /// <param name="p_objAttachment"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Independentsoft.Exchange.AttachmentId addAttachment(Independentsoft.Exchange.AttachmentId p_attachID, TORTEZA.SysMessagingItems.Attachment p_objAttachment)
        {
            // itemAttachment is only built inside the matching case. Nothing outside the switch
            // reads it.
            Independentsoft.Exchange.ItemAttachment itemAttachment = null;
            // attachID stays null and is returned as null when no case matches or when the create
            // call throws.
            Independentsoft.Exchange.AttachmentId attachID = null;
            try
            {

                // This is the same exact type-name dispatch, but with five cases. Note and journal
                // items fall to default, so nothing is created for them at this nesting level.
                switch (p_objAttachment.EmbeddedMessage.GetType().ToString().ToLower())
                {
                    case "torteza.sysmessagingitems.contactitem":
                        var objItemContact = (TORTEZA.SysMessagingItems.ContactItem)p_objAttachment.EmbeddedMessage;
                        Contact contact = convertContactItemToEwsContact(objItemContact);
                        itemAttachment = new ItemAttachment(contact);
                        // The parent here is an existing attachment's id string, so the item is
                        // nested one level deeper. Unlike addEmbededAttachment, a null name is not
                        // replaced.
                        attachID = m_services.CreateAttachment(itemAttachment, p_attachID.ToString());
                        // Only the source contact's attachment list is tested before its children
                        // are handed on.
                        if (objItemContact.Attachments != null)
                        {
                         
                            // Every child goes to addEmbededAttachment, embedded or not, which
                            // chooses between the file path and further nesting.
                            foreach (TORTEZA.SysMessagingItems.Attachment attachment in objItemContact.Attachments)
                            {
                                // The counter is reset to 1 for each child, so every child gets
                                // its own single retry on a busy server.
                                m_RetryCount = 1;
                               // The same new id is passed twice: as an ItemId, which embedded
                               // grandchildren are created under, and as the AttachmentId that
                               // plain files use.
                               addEmbededAttachment(new Independentsoft.Exchange.ItemId(attachID.ToString()), attachment, attachID);
                            }
                        }

                        break;



                    // Appointments nest the same way as contacts: create under p_attachID, then
                    // pass each child on with a fresh retry count.
                    case "torteza.sysmessagingitems.appointmentitem":
                        var objItemAppt = (TORTEZA.SysMessagingItems.AppointmentItem)p_objAttachment.EmbeddedMessage;
                        Appointment appointment = convertCalenderItemToEwsCalender(objItemAppt);
                        itemAttachment = new ItemAttachment(appointment);
                        // The appointment becomes a child of the attachment named by p_attachID.
                        attachID = m_services.CreateAttachment(itemAttachment, p_attachID.ToString());
                        if (objItemAppt.Attachments != null)
                        {  foreach (TORTEZA.SysMessagingItems.Attachment attachment in objItemAppt.Attachments)
                            {
                                m_RetryCount = 1;
                                addEmbededAttachment(new Independentsoft.Exchange.ItemId(attachID.ToString()), attachment, attachID);
                            }
                        }

                        break;
                    // Nested mail is converted without the IsRead flag that addEmbededAttachment
                    // adds at the first level.
                    case "torteza.sysmessagingitems.mail":
                        var objItemMail = (TORTEZA.SysMessagingItems.Mail)p_objAttachment.EmbeddedMessage;
                        Message message = convertGenericMessageToMessage(objItemMail);
                        itemAttachment = new ItemAttachment(message);
                        // The message attachment is created inside p_attachID, and its id becomes
                        // the parent for the mail's children.
                        attachID = m_services.CreateAttachment(itemAttachment, p_attachID.ToString());
                        if (objItemMail.Attachments != null)
                        {
                            foreach (TORTEZA.SysMessagingItems.Attachment attachment in objItemMail.Attachments)
                            {
                                m_RetryCount = 1;
                                // The child call gets an item id built from the new attachment
                                // id, as in every case. Embedded children are created under
                                // p_ItemId, while plain files use attachID.
                                addEmbededAttachment(new Independentsoft.Exchange.ItemId(attachID.ToString()), attachment, attachID);
                            }
                        }

                        break;
                    // Tasks nest the same way: create under the given attachment id, then recurse
                    // over each child.
                    case "torteza.sysmessagingitems.taskitem":
                        var objItemTask = (TORTEZA.SysMessagingItems.TaskItem)p_objAttachment.EmbeddedMessage;
                        Task tsk = convertTaskItemToEwsTask(objItemTask);
                        itemAttachment = new ItemAttachment(tsk);
                        // The task attachment's id becomes the parent for the task's own
                        // attachments.
                        attachID = m_services.CreateAttachment(itemAttachment, p_attachID.ToString());
                        if (objItemTask.Attachments != null)
                        {
                            foreach (TORTEZA.SysMessagingItems.Attachment attachment in objItemTask.Attachments)
                            {
                                m_RetryCount = 1;
                                addEmbededAttachment(new Independentsoft.Exchange.ItemId(attachID.ToString()), attachment, attachID);
                            }
                        }

                        break;

                    // Distribution lists nest the same way as the other four handled types.
                    case "torteza.sysmessagingitems.distlistitem":
                        var objItemContactGroup = (TORTEZA.SysMessagingItems.DistListItem)p_objAttachment.EmbeddedMessage;
                        DistributionList distlist = convertDistListItemToEwsContactGroup(objItemContactGroup);
                        itemAttachment = new ItemAttachment(distlist);
                        // The list's attachment id becomes the parent for its children.
                        attachID = m_services.CreateAttachment(itemAttachment, p_attachID.ToString());
                        if (objItemContactGroup.Attachments != null)
                        {
                            foreach (TORTEZA.SysMessagingItems.Attachment attachment in objItemContactGroup.Attachments)
                            {
                                m_RetryCount = 1;
                                addEmbededAttachment(new Independentsoft.Exchange.ItemId(attachID.ToString()), attachment, attachID);
                            }
                        }

                        break;
                    // Any unlisted type, including notes and journals, leaves attachID null.
                    default:
                        break;
                }

            }
            catch (Exception exc)
            {
                // Errors are logged as message and stack trace and then swallowed; this method has
                // no retry of its own.
                m_objLogFile.LogError("EwsEngine", "addAttachment", exc.Message);
                m_objLogFile.LogError("EwsEngine", "addAttachment", exc.StackTrace);
            }
            // The calls to addAttachment in addEmbededAttachment discard this id, so a null result
            // there has no further effect.
            return attachID;


        }
    }
}
