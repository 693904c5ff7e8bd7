/*
 * Writes one migrated item into an Exchange folder through EWS. addItem picks a converter by the
 * item's runtime type name, builds the matching Independentsoft.Exchange object and passes it to
 * saveItem along with the target folder. Mail takes its own path: LoadEml first tries to build the
 * message from the item's EML file, regenerating the file with MailManipulator when the path is
 * set but the file is missing. It then overlays the item's own properties and deletes the file. If
 * that path yields nothing usable, or its save fails, the mail is rebuilt with
 * convertGenericMessageToMessage and saved again. Errors are logged through m_objLogFile and
 * become a false result or a null message rather than being thrown.
 */
using System;
using System.Linq;
using Independentsoft.Exchange;
using Chilkat;
using System.IO;

namespace TORTEZA.ExchangeEwsWriter
{
    partial class EwsEngine
    {
        /// <summary>
        /// Returns true only when saveItem reports success for the converted item. A null item,
        /// null m_services, a null folder, or a runtime type not listed in the switch all leave the
        /// result false without any logging. Exceptions are logged with message and stack trace,
        /// and the current result is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool addItem(Independentsoft.Exchange.FolderId f_tempFolderID, TORTEZA.SysMessagingItems.GenericMessageItem f_genMsgItem, ref TORTEZA.Writer.ItemInfo f_itemInfo)
        {
            // isEMLloaded is shared with LoadEml by ref and then passed to saveItem, so the save
            // knows whether the message was built from EML MIME.
            bool isEMLloaded = false;
            bool blnResult = false;
            Independentsoft.Exchange.Message msg = null;

            // EWS targets for each item kind; only the one matching the dispatch below is built.
            Independentsoft.Exchange.Contact contact = null;
            Independentsoft.Exchange.Appointment appointment = null;
            Independentsoft.Exchange.Task task = null;
            Independentsoft.Exchange.Journal journal = null;
            Independentsoft.Exchange.DistributionList distList = null;
            Independentsoft.Exchange.Note note = null;

            // Typed views of f_genMsgItem, each set only by its matching case.
            TORTEZA.SysMessagingItems.ContactItem contactItem = null;
            TORTEZA.SysMessagingItems.TaskItem taskItem = null;
            TORTEZA.SysMessagingItems.AppointmentItem appointItem = null;
            TORTEZA.SysMessagingItems.JournalItem journalItem = null;
            TORTEZA.SysMessagingItems.DistListItem distItem = null;
            TORTEZA.SysMessagingItems.NoteItem noteItem = null;

            try
            {
                if (f_genMsgItem != null)
                {
                    if (m_services != null)
                    {
                        // The folder is stored in the shared field before the null check, so each
                        // call that gets this far replaces it, even with a null value.
                        m_DestinationFolderID = f_tempFolderID;

                        if (m_DestinationFolderID != null)
                        {
                            // Dispatch is on the full runtime type name in upper case, so only
                            // these exact classes match. A class derived from Mail, for example,
                            // has a different type name and falls through, leaving the result
                            // false.
                            switch (f_genMsgItem.GetType().ToString().ToUpperInvariant())
                            {
                                case "TORTEZA.SYSMESSAGINGITEMS.MAIL":

                                    // The type-name match above guarantees this cast succeeds, so
                                    // tempMsg is not null here.
                                    TORTEZA.SysMessagingItems.Mail tempMsg = f_genMsgItem as TORTEZA.SysMessagingItems.Mail;

                                    // LoadEml returns null when loading throws, and returns a
                                    // message with isEMLloaded still false when the mail has no
                                    // EML path or its file does not load; both cases fall through to
                                    // convertGenericMessageToMessage.
                                    msg = LoadEml(tempMsg, ref isEMLloaded);

                                    // LoadEml gives one of three outcomes: null when it threw
                                    // before building a message, a message with isEMLloaded false,
                                    // or an EML-built message. Only the last is saved as is; the
                                    // other two are rebuilt from the item's fields.
                                    if (msg != null)
                                    {
                                        if (isEMLloaded)
                                        {
                                            // The Read flag is added in every mail path before
                                            // saving, in addition to the IsRead value LoadEml sets
                                            // from UnRead.
                                            msg.MessageFlags.Add(MessageFlag.Read);
                                            blnResult = saveItem(msg, m_DestinationFolderID, f_genMsgItem, isEMLloaded);
                                        }
                                        else
                                        {
                                            msg = convertGenericMessageToMessage(tempMsg);
                                            msg.MessageFlags.Add(MessageFlag.Read);
                                            blnResult = saveItem(msg, m_DestinationFolderID, f_genMsgItem, isEMLloaded);
                                        }
                                    }
                                    else
                                    {
                                        msg = convertGenericMessageToMessage(tempMsg);
                                        msg.MessageFlags.Add(MessageFlag.Read);
                                        blnResult = saveItem(msg, m_DestinationFolderID, f_genMsgItem, isEMLloaded);
                                    }

                                    // The retry applies only to an EML-built message that failed
                                    // to save. LoadEml has already deleted the EML file in its
                                    // finally block, so the fallback rebuilds from the item's
                                    // fields. isEMLloaded is reset so saveItem is told the second
                                    // message did not come from EML.
                                    if (!blnResult && isEMLloaded)
                                    {
                                        msg = null;
                                        isEMLloaded = false;
                                        msg = convertGenericMessageToMessage(tempMsg);
                                        msg.MessageFlags.Add(MessageFlag.Read);
                                        blnResult = saveItem(msg, m_DestinationFolderID, f_genMsgItem, isEMLloaded);
                                    }

                                    // ItemInfo is filled after the save whatever its result, so
                                    // the caller gets type, folder path and subject even for an
                                    // item that failed.
                                    f_itemInfo.Type = TORTEZA.Writer.ItemType.MAIL;
                                    if (null != tempMsg)
                                    {
                                        f_itemInfo.FolderPath = tempMsg.FolderPath;
                                        f_itemInfo.Subject = tempMsg.Subject;
                                    }
                                    break;

                                // Non-mail items follow one pattern: convert, save with
                                // isEMLloaded false, then report the type and, when the cast item
                                // is not null, its folder path and subject.
                                case "TORTEZA.SYSMESSAGINGITEMS.CONTACTITEM":
                                    contactItem = f_genMsgItem as TORTEZA.SysMessagingItems.ContactItem;
                                    contact = convertContactItemToEwsContact(contactItem);
                                    blnResult = saveItem(contact, m_DestinationFolderID, f_genMsgItem, false);
                                    f_itemInfo.Type = TORTEZA.Writer.ItemType.CONTACT;
                                    if (contactItem != null)
                                    {
                                        f_itemInfo.FolderPath = contactItem.FoldePath;
                                        f_itemInfo.Subject = contactItem.Subject;
                                    }
                                    break;

                                case "TORTEZA.SYSMESSAGINGITEMS.APPOINTMENTITEM":
                                    appointItem = f_genMsgItem as TORTEZA.SysMessagingItems.AppointmentItem;
                                    appointment = convertCalenderItemToEwsCalender(appointItem);
                                    blnResult = saveItem(appointment, m_DestinationFolderID, f_genMsgItem, false);
                                    f_itemInfo.Type = TORTEZA.Writer.ItemType.APPOINTMENT;
                                    if (appointItem != null)
                                    {
                                        f_itemInfo.FolderPath = appointItem.FolderPath;
                                        f_itemInfo.Subject = appointItem.Subject;
                                    }
                                    break;

                                case "TORTEZA.SYSMESSAGINGITEMS.TASKITEM":
                                    taskItem = f_genMsgItem as TORTEZA.SysMessagingItems.TaskItem;
                                    task = convertTaskItemToEwsTask(taskItem);
                                    blnResult = saveItem(task, m_DestinationFolderID, f_genMsgItem, false);
                                    f_itemInfo.Type = TORTEZA.Writer.ItemType.TASK;
                                    if (taskItem != null)
                                    {
                                        f_itemInfo.FolderPath = taskItem.FolderPath;
                                        f_itemInfo.Subject = taskItem.Subject;
                                    }
                                    break;

                                case "TORTEZA.SYSMESSAGINGITEMS.JOURNALITEM":
                                    journalItem = f_genMsgItem as TORTEZA.SysMessagingItems.JournalItem;
                                    journal = convertJournalItemToEwsJournal(journalItem);
                                    blnResult = saveItem(journal, m_DestinationFolderID, f_genMsgItem, false);
                                    f_itemInfo.Type = TORTEZA.Writer.ItemType.JOURNAL;
                                    if (journalItem != null)
                                    {
                                        f_itemInfo.FolderPath = journalItem.FolderPath;
                                        f_itemInfo.Subject = journalItem.Subject;
                                    }
                                    break;

                                // Note items report only their type; FolderPath and Subject keep
                                // whatever the caller's ItemInfo already held.
                                case "TORTEZA.SYSMESSAGINGITEMS.NOTEITEM":
                                    noteItem = f_genMsgItem as TORTEZA.SysMessagingItems.NoteItem;
                                    note = convertNoteItemToEwsNotes(noteItem);
                                    blnResult = saveItem(note, m_DestinationFolderID, f_genMsgItem, false);
                                    f_itemInfo.Type = TORTEZA.Writer.ItemType.NOTE;
                                    break;

                                // Distribution lists are reported with the CONTACT item type, the
                                // same as contacts.
                                case "TORTEZA.SYSMESSAGINGITEMS.DISTLISTITEM":
                                    distItem = f_genMsgItem as TORTEZA.SysMessagingItems.DistListItem;
                                    distList = convertDistListItemToEwsContactGroup(distItem);
                                    blnResult = saveItem(distList, m_DestinationFolderID, f_genMsgItem, false);
                                    f_itemInfo.Type = TORTEZA.Writer.ItemType.CONTACT;
                                    if (distItem != null)
                                    {
                                        f_itemInfo.FolderPath = distItem.FolderPath;
                                        f_itemInfo.Subject = distItem.Subject;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // blnResult keeps its last value, which is false unless saveItem had already
                // returned true before the throw.
                m_objLogFile.LogError("EwsEngine", "addItem", ex.Message);
                m_objLogFile.LogError("EwsEngine", "addItem", ex.StackTrace);
            }
            finally
            {
                // Clearing these only drops local references. Every parameter except f_itemInfo is
                // passed by value, so the caller's item and folder objects are unaffected.
                f_genMsgItem = null;

                contactItem = null;
                taskItem = null;
                appointItem = null;
                journalItem = null;
                distItem = null;
                noteItem = null;

                contact = null;
                appointment = null;
                distList = null;
                journal = null;
                note = null;

                f_tempFolderID = null;
            }

            return blnResult;
        }

        /// <summary>
        /// Builds an EWS message from the mail's EML file, regenerating the file first when the
        /// path is set but the file is missing, then overlays the mail's own properties on the
        /// MIME-derived message. f_bIsEMLLoaded is set true only when the file loads. Returns null
        /// if anything throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Message LoadEml(TORTEZA.SysMessagingItems.Mail f_tempMail, ref bool f_bIsEMLLoaded)
        {
            Message msg = null;
            // The Chilkat email starts empty and is loaded only when an EML path is set; its MIME
            // is the base of the returned message either way.
            Chilkat.Email objEmail = new Chilkat.Email();
            TORTEZA.MessagingHelper.MailManipulator objMailManipulator = new TORTEZA.MessagingHelper.MailManipulator();
            // A semicolon separates multiple addresses in To, CC and BCC.
            char[] cDelimiter = { ';' };

            string methodName = "LoadEml";

            try
            {
                // A set path with a missing file triggers regeneration from the mail's fields into
                // that path, using m_tempPath. f_tempMail is passed by ref there, so the converter
                // may replace the reference used for the rest of this method.
                if (!(string.IsNullOrEmpty(f_tempMail.m_strEMLFilePath)))
                {
                    if (!(System.IO.File.Exists(f_tempMail.m_strEMLFilePath)))
                    {
                        objMailManipulator.convertEmailItemToEml(ref f_tempMail, f_tempMail.m_strEMLFilePath, m_tempPath);
                    }

                    // f_bIsEMLLoaded is written only here. With no path it keeps the caller's
                    // value, which is false from addItem, and a failed load sets it false.
                    f_bIsEMLLoaded = objEmail.LoadEml(f_tempMail.m_strEMLFilePath);
                }

                // With no EML path, objEmail stays a new empty email, so the message is built from its
                // empty MIME and all content comes from the overlays below.
                MimeContent msgMimeContent = new MimeContent(objEmail.GetMime());
                // Once msg is assigned, a later exception is caught below and the partly overlaid
                // message is still returned, with f_bIsEMLLoaded as set above.
                msg = new Independentsoft.Exchange.Message(msgMimeContent);

                // The EML subject replaces the MIME-derived one only when it is non-empty; the
                // mail item's own Subject is not used in this method.
                if (!string.IsNullOrEmpty(objEmail.Subject))
                    msg.Subject = objEmail.Subject;

                //tempMail.Importance
                if (f_tempMail.Importance >= 0 && f_tempMail.Importance < 3)
                {
                    // Importance maps 2 to High, 1 to Normal and 0 to Low. The range check around
                    // this switch lets any other value keep the importance parsed from MIME.
                    switch (f_tempMail.Importance)
                    {
                        case 2:
                            msg.Importance = Independentsoft.Exchange.Importance.High;
                            break;

                        case 1:
                            msg.Importance = Independentsoft.Exchange.Importance.Normal;
                            break;

                        case 0:
                            msg.Importance = Independentsoft.Exchange.Importance.Low;
                            break;
                    }
                }

                if (msg.ToRecipients.Count == 0 && !string.IsNullOrEmpty(f_tempMail.To))
                {
                    if (f_tempMail.To.Contains(";"))
                    {
                        string[] strMultipleTo = f_tempMail.To.Split(cDelimiter, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string toRecipient in strMultipleTo)
                        {
                            string strReplacedTo = toRecipient;
                            // The NUL test is on the whole To string but the removal is on each
                            // part. Parts are separate strings, so f_tempMail.To itself is not
                            // changed in this branch.
                            if (f_tempMail.To.Contains('\0'))
                                strReplacedTo = toRecipient.Replace("\0", "");

                            msg.ToRecipients.Add(new Mailbox(regEx.Replace(strReplacedTo, replacement)));
                        }
                    }
                    else
                    {
                        // This repeats the outer non-empty check. Unlike the split branch,
                        // stripping NULs here writes the cleaned value back to f_tempMail.To.
                        if (!string.IsNullOrEmpty(f_tempMail.To))
                        {
                            if (f_tempMail.To.Contains('\0'))
                                f_tempMail.To = f_tempMail.To.Replace("\0", "");

                            msg.ToRecipients.Add(new Mailbox(regEx.Replace(f_tempMail.To, replacement)));
                        }
                    }
                }

                // Cc follows the same rules as To; a single value without a semicolon has its NULs
                // removed from f_tempMail.CC itself.
                if (msg.CcRecipients.Count == 0 && !string.IsNullOrEmpty(f_tempMail.CC))
                {
                    if (f_tempMail.CC.Contains(";"))
                    {
                        string[] strMultipleCC = f_tempMail.CC.Split(cDelimiter, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string ccRecipient in strMultipleCC)
                        {
                            string strReplacedCC = ccRecipient;
                            if (f_tempMail.CC.Contains('\0'))
                                strReplacedCC = ccRecipient.Replace("\0", "");

                            msg.CcRecipients.Add(new Mailbox(regEx.Replace(strReplacedCC, replacement)));
                        }
                    }
                    else
                    {
                        if (f_tempMail.CC.Contains('\0'))
                            f_tempMail.CC = f_tempMail.CC.Replace("\0", "");

                        msg.CcRecipients.Add(new Mailbox(regEx.Replace(f_tempMail.CC, replacement)));
                    }
                }

                // Bcc follows the same rules, again writing a cleaned single value back to
                // f_tempMail.BCC.
                if (msg.BccRecipients.Count == 0 && !string.IsNullOrEmpty(f_tempMail.BCC))
                {
                    if (f_tempMail.BCC.Contains(";"))
                    {
                        string[] strMultipleBCC = f_tempMail.BCC.Split(cDelimiter, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string bccRecipient in strMultipleBCC)
                        {
                            string strReplacedBcc = bccRecipient;
                            if (f_tempMail.BCC.Contains('\0'))
                                strReplacedBcc = bccRecipient.Replace("\0", "");

                            msg.BccRecipients.Add(new Mailbox(regEx.Replace(strReplacedBcc, replacement)));
                        }
                    }
                    else
                    {
                        if (f_tempMail.BCC.Contains('\0'))
                            f_tempMail.BCC = f_tempMail.BCC.Replace("\0", "");

                        msg.BccRecipients.Add(new Mailbox(regEx.Replace(f_tempMail.BCC, replacement)));
                    }
                }

                // A From mailbox is created when the MIME had none, so the sender assignments
                // below always have an object to write to.
                if (msg.From == null)
                {
                    msg.From = new Mailbox();
                }

                // The item's sender address overrides the MIME sender only when it is non-empty
                // and differs. The comparison uses the raw address, while the stored value is the
                // regEx-replaced one.
                if (msg.From.EmailAddress != f_tempMail.SenderEmailAddress && !string.IsNullOrEmpty(f_tempMail.SenderEmailAddress))
                {
                    msg.From.EmailAddress = regEx.Replace(f_tempMail.SenderEmailAddress, replacement);

                    // only assigns the sender name if a valid one is available
                    if (f_tempMail.SenderName != null && !f_tempMail.SenderName.Contains("CN="))
                    {
                        // Names containing "CN=" are skipped, so the MIME-derived name, if any, is
                        // kept.
                        msg.From.Name = regEx.Replace(f_tempMail.SenderName, replacement);
                    }
                }

                //tempMail.Sensitivity
                switch (f_tempMail.Sensitivity)
                {
                    // Any MailSensitivity value not listed in this switch leaves the sensitivity
                    // parsed from MIME.
                    case TORTEZA.SysMessagingItems.Enumerations.MailSensitivity.Confidential:
                        msg.Sensitivity = Independentsoft.Exchange.Sensitivity.Confidential;
                        break;

                    case TORTEZA.SysMessagingItems.Enumerations.MailSensitivity.Normal:
                        msg.Sensitivity = Independentsoft.Exchange.Sensitivity.Normal;
                        break;

                    case TORTEZA.SysMessagingItems.Enumerations.MailSensitivity.Personal:
                        msg.Sensitivity = Independentsoft.Exchange.Sensitivity.Personal;
                        break;

                    case TORTEZA.SysMessagingItems.Enumerations.MailSensitivity.Private:
                        msg.Sensitivity = Independentsoft.Exchange.Sensitivity.Private;
                        break;
                }

                // copy categories from mailitem
                if (f_tempMail.Categories != null && f_tempMail.Categories != "")
                {
                    // Categories are split on both commas and semicolons, trimmed, and blanks
                    // dropped; for example " Red, ;Blue" yields "Red" and "Blue".
                    char[] cSplitter = { ',', ';' };
                    string[] strListCategories = f_tempMail.Categories.Split(cSplitter);
                    foreach (string strCategory in strListCategories)
                    {
                        string strProcessedCategory = strCategory.Trim();
                        if (strProcessedCategory != "")
                        {
                            strProcessedCategory = regEx.Replace(strProcessedCategory, replacement);
                            msg.Categories.Add(strProcessedCategory);
                        }
                    }
                }

                //tempMail.UnRead
                if (f_tempMail.UnRead)
                    msg.IsRead = false;
                else
                    msg.IsRead = true;

                //tempMail.ReceivedDateTime
                if (f_tempMail.ReceivedDateTime > DateTime.MinValue)
                {
                    // DateTime.MinValue marks an unset received time. The same instant goes to
                    // DeferredDeliveryTime as given and to three MAPI time properties via
                    // ToUniversalTime, which treats an Unspecified kind as local time.
                    msg.DeferredDeliveryTime = f_tempMail.ReceivedDateTime;
                    msg.ExtendedProperties.Add(new ExtendedProperty(MapiPropertyTag.PR_DEFERRED_DELIVERY_TIME, f_tempMail.ReceivedDateTime.ToUniversalTime()));
                    msg.ExtendedProperties.Add(new ExtendedProperty(MapiPropertyTag.PR_MESSAGE_DELIVERY_TIME, f_tempMail.ReceivedDateTime.ToUniversalTime()));
                    msg.ExtendedProperties.Add(new ExtendedProperty(MapiPropertyTag.PR_CLIENT_SUBMIT_TIME, f_tempMail.ReceivedDateTime.ToUniversalTime()));
                }

                // The raw category string, before splitting and replacement, is also stored in
                // PR_FORM_CATEGORY.
                if (!string.IsNullOrEmpty(f_tempMail.Categories))
                    msg.ExtendedProperties.Add(new ExtendedProperty(MapiPropertyTag.PR_FORM_CATEGORY, f_tempMail.Categories));

                if (f_tempMail.SentOn > DateTime.MinValue)
                {
                    // SentOn uses the same MinValue test; its UTC form goes to
                    // PR_DEFERRED_SEND_TIME.
                    msg.DeferredSendTime = f_tempMail.SentOn;
                    msg.ExtendedProperties.Add(new ExtendedProperty(MapiPropertyTag.PR_DEFERRED_SEND_TIME, f_tempMail.SentOn.ToUniversalTime()));
                }

                // FlagRequest is copied only when it is not null; otherwise any value from the
                // MIME stays.
                if (f_tempMail.FlagRequest != null)
                    msg.FlagRequest = f_tempMail.FlagRequest;

                if (f_tempMail.FlagStatus > 0)
                {
                    // FlagStatus maps 1 to Complete and 2 to Flagged, and any other positive value
                    // becomes NotFlagged. Zero or a negative value leaves the MIME value.
                    switch (f_tempMail.FlagStatus)
                    {
                        case 1:
                            msg.FlagStatus = Independentsoft.Exchange.FlagStatus.Complete;
                            break;

                        case 2:
                            msg.FlagStatus = Independentsoft.Exchange.FlagStatus.Flagged;
                            break;

                        default:
                            msg.FlagStatus = Independentsoft.Exchange.FlagStatus.NotFlagged;
                            break;
                    }
                }
            }
            catch (Exception ee)
            {
                // A throw before msg is assigned returns null, which addItem answers by rebuilding
                // the mail from its fields.
                m_objLogFile.LogError("EwsEngine", methodName, ee.Message);
                m_objLogFile.LogError("EwsEngine", methodName, ee.StackTrace);
            }
            finally
            {
                objEmail = null;
                // The EML file is deleted whether or not it loaded or the message was built,
                // including a file just regenerated above. A later LoadEml on the same mail
                // therefore regenerates the file.
                if (File.Exists(f_tempMail.m_strEMLFilePath)) File.Delete(f_tempMail.m_strEMLFilePath);
                objMailManipulator = null;
            }
            return msg;
        }

        /// <summary>
        /// Same construction as LoadEml but with fewer overlays: no subject, recipients, sender or
        /// categories. The EML file is left in place, and any exception is logged and swallowed,
        /// giving null or a partly built message.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Message LoadEmlFromFile(TORTEZA.SysMessagingItems.Mail f_tempMail)
        {
            Message msg = null;
            Chilkat.Email objEmail = new Chilkat.Email();
            TORTEZA.MessagingHelper.MailManipulator objMailManipulator = new TORTEZA.MessagingHelper.MailManipulator();

            try
            {
                // Both branches end in the same load, and its Boolean result is not kept. A failed
                // load leaves objEmail empty, so the message is built from empty MIME.
                if (!(string.IsNullOrEmpty(f_tempMail.m_strEMLFilePath)))
                {
                    if (!(System.IO.File.Exists(f_tempMail.m_strEMLFilePath)))
                    {
                        objMailManipulator.convertEmailItemToEml(ref f_tempMail, f_tempMail.m_strEMLFilePath, m_tempPath);
                        objEmail.LoadEml(f_tempMail.m_strEMLFilePath);
                    }
                    else
                    {
                        objEmail.LoadEml(f_tempMail.m_strEMLFilePath);
                    }
                }

                // The overlays below match LoadEml's for importance, sensitivity, read state,
                // dates and flags, with the same mappings and MinValue checks.
                MimeContent msgMimeContent = new MimeContent(objEmail.GetMime());
                msg = new Independentsoft.Exchange.Message(msgMimeContent);

                //tempMail.Importance
                if (f_tempMail.Importance >= 0 && f_tempMail.Importance < 3)
                {
                    switch (f_tempMail.Importance)
                    {
                        case 2:
                            msg.Importance = Independentsoft.Exchange.Importance.High;
                            break;

                        case 1:
                            msg.Importance = Independentsoft.Exchange.Importance.Normal;
                            break;

                        case 0:
                            msg.Importance = Independentsoft.Exchange.Importance.Low;
                            break;
                    }
                }

                //tempMail.Sensitivity
                switch (f_tempMail.Sensitivity)
                {
                    case TORTEZA.SysMessagingItems.Enumerations.MailSensitivity.Confidential:
                        msg.Sensitivity = Independentsoft.Exchange.Sensitivity.Confidential;
                        break;

                    case TORTEZA.SysMessagingItems.Enumerations.MailSensitivity.Normal:
                        msg.Sensitivity = Independentsoft.Exchange.Sensitivity.Normal;
                        break;

                    case TORTEZA.SysMessagingItems.Enumerations.MailSensitivity.Personal:
                        msg.Sensitivity = Independentsoft.Exchange.Sensitivity.Personal;
                        break;

                    case TORTEZA.SysMessagingItems.Enumerations.MailSensitivity.Private:
                        msg.Sensitivity = Independentsoft.Exchange.Sensitivity.Private;
                        break;
                }

                //tempMail.UnRead
                if (f_tempMail.UnRead)
                    msg.IsRead = false;
                else
                    msg.IsRead = true;

                //tempMail.ReceivedDateTime
                if (f_tempMail.ReceivedDateTime > DateTime.MinValue)
                {
                    msg.DeferredDeliveryTime = f_tempMail.ReceivedDateTime;
                    msg.ExtendedProperties.Add(new ExtendedProperty(MapiPropertyTag.PR_DEFERRED_DELIVERY_TIME, f_tempMail.ReceivedDateTime.ToUniversalTime()));
                    msg.ExtendedProperties.Add(new ExtendedProperty(MapiPropertyTag.PR_MESSAGE_DELIVERY_TIME, f_tempMail.ReceivedDateTime.ToUniversalTime()));
                    msg.ExtendedProperties.Add(new ExtendedProperty(MapiPropertyTag.PR_CLIENT_SUBMIT_TIME, f_tempMail.ReceivedDateTime.ToUniversalTime()));
                }

                if (f_tempMail.SentOn > DateTime.MinValue)
                {
                    msg.DeferredSendTime = f_tempMail.SentOn;
                    msg.ExtendedProperties.Add(new ExtendedProperty(MapiPropertyTag.PR_DEFERRED_SEND_TIME, f_tempMail.SentOn.ToUniversalTime()));
                }

                if (f_tempMail.FlagRequest != null)
                    msg.FlagRequest = f_tempMail.FlagRequest;

                if (f_tempMail.FlagStatus > 0)
                {
                    switch (f_tempMail.FlagStatus)
                    {
                        case 1:
                            msg.FlagStatus = Independentsoft.Exchange.FlagStatus.Complete;
                            break;

                        case 2:
                            msg.FlagStatus = Independentsoft.Exchange.FlagStatus.Flagged;
                            break;

                        default:
                            msg.FlagStatus = Independentsoft.Exchange.FlagStatus.NotFlagged;
                            break;
                    }
                }
            }

            catch (Exception ex)
            {
                // Only the message text is logged, not the stack trace. With no finally block, the
                // EML file stays on disk and msg may be returned partly built.
                m_objLogFile.LogError("EwsEngine", "LoadEmlFromFile", ex.Message);
            }
            return msg;
        }
    }
}
