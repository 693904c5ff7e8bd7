/*
 * Turns a generic mail record into an Exchange Web Services message, and resolves or registers the
 * Exchange folders that messages are written into. convertGenericMessageToMessage copies the
 * sender, recipients, subject, categories, body, flags, dates and transport headers onto a new
 * Message, passing most text through the shared regEx/replacement pair. The body comes from the
 * first source present, in this order: HTML bytes, HTML string, RTF, plain text.
 * GetCurrentFolderID and AddFolder share folder state through m_DestinationFolderID and
 * m_objFolderColl. The m_objFolderColl dictionary maps a normalised backslash path to the server
 * FolderId returned by getFolder.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Windows;
using Logger;
using System.IO;
using System.Text;

using TORTEZA.MessagingHelper;
using Microsoft.Win32;
using System.Windows.Forms;  
using Itenso.Rtf.Converter.Html;
using Itenso.Rtf;
using Independentsoft.Exchange;
using Folder = Independentsoft.Exchange.Folder;
using Message = Independentsoft.Exchange.Message;
using Task = Independentsoft.Exchange.Task;
using ArrayList = System.Collections.ArrayList;
using TORTEZA.SysMessagingItems;
using System.Security.Permissions;


#endregion using directives

namespace TORTEZA.ExchangeEwsWriter
{
    partial class EwsEngine 
    {
        /// <summary>
        /// Builds the Message field by field inside one try block. If any step throws, the error is
        /// logged and the partly filled message is still returned, so fields handled after the
        /// failing step stay unset. A null p_tempMail returns a Message whose only content is an
        /// empty From mailbox.
        /// </summary>
        private Message convertGenericMessageToMessage(TORTEZA.SysMessagingItems.Mail p_tempMail)
        {
            Message f_tempMessage = new Message();
            string tempBody = "";
            
            EmailAddress tempMailbox;
            tempMailbox = new EmailAddress();
            // From is created before any input is checked, so later code can set From.EmailAddress
            // and From.Name without a null test.
            f_tempMessage.From = new Mailbox();

            char[] charSeparators = new char[] { ';' };
            if (p_tempMail != null)
            {
                try
                {
                    if (p_tempMail.SenderEmailAddress != null && p_tempMail.SenderEmailAddress != "")
                    {
                        tempMailbox.Address = p_tempMail.SenderEmailAddress;

                        if (tempMailbox.Address.Contains("\0"))
                            tempMailbox.Address = tempMailbox.Address.Replace("\0", "");

                        if (!tempMailbox.Address.Contains("@"))
                        {
                            f_tempMessage.From.EmailAddress = (tempMailbox.Address + "@default.com");
                            f_tempMessage.From.Name = p_tempMail.SenderEmailAddress.Replace("\0", "");
                        }
                        else
                            f_tempMessage.From.EmailAddress = tempMailbox.Address;

                    }
                    else if (p_tempMail.SenderEmailAddress == "")
                    {
                        tempMailbox.Address = p_tempMail.SenderEmailAddress;
                        // An empty sender gives the address "@default.com". A null sender leaves
                        // From with no address.
                        f_tempMessage.From.EmailAddress = (tempMailbox.Address + "@default.com");
                    }

                    if (p_tempMail.To != null && p_tempMail.To != "")
                    {
                        // The cleanup writes back into p_tempMail.To, so the caller's object is
                        // changed as well.
                        if (p_tempMail.To.Contains("\0"))
                            p_tempMail.To = p_tempMail.To.Replace("\0", "");

                        if (p_tempMail.To.Contains("\""))
                            p_tempMail.To = p_tempMail.To.Replace("\"", "");

                        if (p_tempMail.To.Contains(";"))
                        {

                            foreach (string tempEmail in p_tempMail.To.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries))
                            {
                                f_tempMessage.ToRecipients.Add(new Mailbox(regEx.Replace(tempEmail, replacement)));
                            }
                        }
                        else
                        {
                            if(!string.IsNullOrEmpty(p_tempMail.To))
                                f_tempMessage.ToRecipients.Add(new Mailbox(regEx.Replace(p_tempMail.To, replacement)));
                        }
                    }
                    if (p_tempMail.CC != null && p_tempMail.CC!="")
                    {
                        if (p_tempMail.CC.Contains("\0"))
                            p_tempMail.CC = p_tempMail.CC.Replace("\0", "");

                        if (p_tempMail.CC.Contains("\""))
                            p_tempMail.CC = p_tempMail.CC.Replace("\"", "");

                        if (p_tempMail.CC.Contains(";"))
                        {
                            foreach (string tempEmail in p_tempMail.CC.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries))
                            {
                                f_tempMessage.CcRecipients.Add(new Mailbox(regEx.Replace(tempEmail, replacement))); ;
                            }
                        }
                        else
                        {
                            if(!string.IsNullOrEmpty(p_tempMail.CC))
                                f_tempMessage.CcRecipients.Add(new Mailbox(regEx.Replace(p_tempMail.CC, replacement))); 
                        }
                    }
                    if (p_tempMail.BCC != null && p_tempMail.BCC != "")
                    {
                        // For BCC, only NUL characters are removed before the split; quote
                        // characters are kept, unlike for To and CC.
                        if (p_tempMail.BCC.Contains("\0"))
                            p_tempMail.BCC = p_tempMail.BCC.Replace("\0", "");

                        if (p_tempMail.BCC.Contains(";"))
                        {
                            foreach (string tempEmail in p_tempMail.BCC.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries))
                            {
                                f_tempMessage.BccRecipients.Add(new Mailbox(regEx.Replace(tempEmail, replacement)));
                            }
                        }
                        else
                            f_tempMessage.BccRecipients.Add(new Mailbox(regEx.Replace(p_tempMail.BCC, replacement)));
                    }
                    if (p_tempMail.Subject != null && p_tempMail.Subject != "")
                    {
                        f_tempMessage.Subject = p_tempMail.Subject;
                        // The subject is only set when it is non-empty, and it gets the same regex
                        // pass as the recipients.
                        f_tempMessage.Subject = regEx.Replace(f_tempMessage.Subject, replacement); 
                    }
                    if (p_tempMail.SenderName != null )
                    {
                        // The sender name is used only when the sender-address branch did not
                        // already set From.Name. Its regex matches are replaced with an empty
                        // string rather than with replacement.
                        if (f_tempMessage.From.Name == null)
                        {
                            tempMailbox.Name = regEx.Replace(p_tempMail.SenderName, "");
                            f_tempMessage.From.Name = tempMailbox.Name;
                        }
                    }
                    if (p_tempMail.Categories != null && p_tempMail.Categories != "")
                    {
                        // Categories split on both commas and semicolons, and each piece is
                        // trimmed. For example, "Red, Blue;;Green" gives Red, Blue and Green, and
                        // the blank piece is skipped.
                        charSeparators = new char[] { ',', ';' };
                          
                        string[] categories = p_tempMail.Categories.Split(charSeparators);

                        foreach (string category in categories)
                        {
                            string tempcategory = category.Trim();
                             
                            if (tempcategory != "")
                            {
                                tempcategory = regEx.Replace(tempcategory, replacement);
                                
                                f_tempMessage.Categories.Add(tempcategory);
                            }
                        }
                    }

                    // Only the first body source present is used: HTML bytes, then the HTML
                    // string, then RTF, then plain text. A later source is ignored even if it
                    // holds text.
                    if (p_tempMail.ByteArrHtmlBody != null)
                    {
                        if (p_tempMail.ByteArrHtmlBody != null)
                        {
                            byte[] htmlBody = p_tempMail.ByteArrHtmlBody;
                            if (p_tempMail.InternetCodepage > 0)
                                tempBody = System.Text.Encoding.GetEncoding(p_tempMail.InternetCodepage).GetString(htmlBody);
                            else
                                tempBody = System.Text.Encoding.Default.GetString(htmlBody);
                          
                            // When the HTML declares a charset, the text is decoded again from the
                            // original bytes with that charset, replacing the codepage-based
                            // decode above. The value is taken from just after "charset=" up to
                            // the first ">", "/", space or ";" that follows it, or to the end. For
                            // example, csCheck = charset="utf-8"> has ">" at index 15; 15 - 8 = 7
                            // gives "utf-8" with its quotes, and the quotes are stripped below.
                            if (tempBody.Contains("charset="))
                            {
                                // Only the first occurrence is read, and the match is
                                // case-sensitive, so "Charset=" does not trigger the re-decode.
                                int iStartIndex = tempBody.IndexOf("charset=");
                                string csCheck = tempBody.Substring(iStartIndex, tempBody.Length - iStartIndex);
                                   
                                iStartIndex += 8;

                                // cut the charset value used for the encoding
                                int _iLength = csCheck.IndexOfAny(new char[] { '>', '/', ' ', ';' });
                                if (_iLength < 0) _iLength = csCheck.Length;
                                _iLength -= 8;
                                string _encoding = tempBody.Substring(iStartIndex, _iLength);

                                if (_encoding.Contains("\""))
                                {
                                    _encoding = _encoding.Replace("\"", "");
                                }

                                // GetEncoding throws for a charset name it does not know. The
                                // exception goes to the catch below, and the message is returned
                                // without a body or any of the fields set after this point.
                                tempBody = System.Text.Encoding.GetEncoding(_encoding).GetString(htmlBody);
                            }
                            
                            // The regex runs on the decoded text, after the final choice of
                            // encoding.
                            tempBody = regEx.Replace(tempBody, replacement);
                            f_tempMessage.Body = new Body(tempBody, BodyType.HTML);
                        }
                    }
                    else if (p_tempMail.HTMLBody != null)
                    {
                        if (p_tempMail.HTMLBody != null)
                        {
                            if (p_tempMail.ByteArrHtmlBody != null)
                            {
                                byte[] htmlBody = p_tempMail.ByteArrHtmlBody;
                                if (p_tempMail.InternetCodepage > 0)
                                    tempBody = System.Text.Encoding.GetEncoding(p_tempMail.InternetCodepage).GetString(htmlBody);
                                else
                                    tempBody = System.Text.Encoding.Default.GetString(htmlBody);

                                
                                f_tempMessage.Body = new Body(regEx.Replace(tempBody, replacement), BodyType.HTML);
                            }
                            else
                            {
                                 
                                // The HTMLBody string is used as it is, apart from the regex pass;
                                // no codepage or charset decoding is applied to it.
                                f_tempMessage.Body = new Body(regEx.Replace(p_tempMail.HTMLBody, replacement), BodyType.HTML);
                            }
                        }
                    }
                    else if (p_tempMail.RTFBody != null)
                    {
                        // Body is still null here because no earlier body branch ran. Unlike the
                        // other bodies, the RTF text and its HTML result are not passed through
                        // regEx.
                        if (p_tempMail.RTFBody != null &&
                        p_tempMail.RTFBody != "" && f_tempMessage.Body == null)
                        {
                            bool bisInvalidRTF = false;

                            // RTF is converted in three tries: the Itenso converter first, then
                            // the MailManipulator helper when the first result is null, then plain
                            // text taken from a RichTextBox, stored as plain text.
                            string rtfHtmlBody = ConvertRtfToHtml(p_tempMail.RTFBody, out bisInvalidRTF);

                            if (rtfHtmlBody == null)
                            {
                                // The flag is reset so that only the helper's result decides
                                // validity. An empty or null result from the helper marks the RTF
                                // as invalid.
                                bisInvalidRTF = false;
                                MailManipulator objManipulator = new MailManipulator();
                                
                                rtfHtmlBody = objManipulator.Convert_RTF_to_HTML(p_tempMail.RTFBody);

                                if (string.IsNullOrEmpty(rtfHtmlBody))
                                    bisInvalidRTF = true;
                            }

                            if (bisInvalidRTF == false && !string.IsNullOrEmpty(rtfHtmlBody))
                                f_tempMessage.Body = new Body(rtfHtmlBody, BodyType.HTML);
                            else
                            {
                                // RichTextBox.Rtf parses the RTF and .Text drops all formatting.
                                // The control is disposed when this block ends, even when the RTF
                                // throws, because it holds a window handle.
                                using RichTextBox tempRTFBox = new RichTextBox();
                                // Setting Rtf throws on text the control cannot parse. The
                                // exception reaches the outer catch, and the message keeps no
                                // body.
                                tempRTFBox.Rtf = p_tempMail.RTFBody;
                                f_tempMessage.Body = new Body(tempRTFBox.Text, BodyType.PlainText);
                            }
                        }
                    }
                    else
                    {
                        if (p_tempMail.Body != null && p_tempMail.Body != "")
                            f_tempMessage.Body = new Body(regEx.Replace(p_tempMail.Body, replacement), BodyType.PlainText);

                        // The IsNullOrEmpty test guarantees that the branch above has set Body
                        // before Body.Text is read. The Unicode noncharacter U+FFFE is removed
                        // after the regex pass.
                        if ((!string.IsNullOrEmpty(p_tempMail.Body)) && (f_tempMessage.Body.Text.Contains("\uFFFE")))
                        {
                            f_tempMessage.Body.Text = f_tempMessage.Body.Text.Replace("\uFFFE", "");
                        }

                    }

                    // Only 0, 1 and 2 are mapped, to Low, Normal and High. Any other value skips
                    // the switch and leaves Importance at the library's default.
                    if (p_tempMail.Importance >= 0 && p_tempMail.Importance < 3)
                    {
                        switch (p_tempMail.Importance)
                        {
                            case 2:
                                f_tempMessage.Importance = Importance.High;
                                break;
                            case 1:
                                f_tempMessage.Importance = Importance.Normal;
                                break;
                            case 0:
                                f_tempMessage.Importance = Importance.Low;
                                break;
                            default:
                                f_tempMessage.Importance = Importance.Undefined;
                                break;
                        }
                    }

                    // A sensitivity value outside the four listed cases leaves Sensitivity unset.
                    switch (p_tempMail.Sensitivity)
                    {
                        case TORTEZA.SysMessagingItems.Enumerations.MailSensitivity.Normal:
                            f_tempMessage.Sensitivity = Sensitivity.Normal;
                            break;
                        case TORTEZA.SysMessagingItems.Enumerations.MailSensitivity.Private:
                            f_tempMessage.Sensitivity = Sensitivity.Private;
                            break;
                        case TORTEZA.SysMessagingItems.Enumerations.MailSensitivity.Personal:
                            f_tempMessage.Sensitivity = Sensitivity.Personal;
                            break;
                        case TORTEZA.SysMessagingItems.Enumerations.MailSensitivity.Confidential:
                            f_tempMessage.Sensitivity = Sensitivity.Confidential;
                            break;
                    }
                    // UnRead true maps to IsRead false; every message gets an explicit read state.
                    if (p_tempMail.UnRead)
                        f_tempMessage.IsRead = false;
                    else
                        f_tempMessage.IsRead = true;

                    // An unset DateTime equals DateTime.MinValue, so a record with no received
                    // time skips this block. The same received time fills the deferred-delivery,
                    // delivery and client-submit MAPI properties, each converted to UTC.
                    if (p_tempMail.ReceivedDateTime > DateTime.MinValue)
                    {
                        f_tempMessage.DeferredDeliveryTime = p_tempMail.ReceivedDateTime;
                        f_tempMessage.ExtendedProperties.Add(new ExtendedProperty(MapiPropertyTag.PR_DEFERRED_DELIVERY_TIME, p_tempMail.ReceivedDateTime.ToUniversalTime()));
                        f_tempMessage.ExtendedProperties.Add(new ExtendedProperty(MapiPropertyTag.PR_MESSAGE_DELIVERY_TIME, p_tempMail.ReceivedDateTime.ToUniversalTime()));
                        f_tempMessage.ExtendedProperties.Add(new ExtendedProperty(MapiPropertyTag.PR_CLIENT_SUBMIT_TIME, p_tempMail.ReceivedDateTime.ToUniversalTime()));
                    }
                    // The sent time is handled the same way: it is skipped when unset, and the
                    // MAPI property gets the UTC value.
                    if (p_tempMail.SentOn > DateTime.MinValue)
                    {
                        f_tempMessage.DeferredSendTime = p_tempMail.SentOn;
                        f_tempMessage.ExtendedProperties.Add(new ExtendedProperty(MapiPropertyTag.PR_DEFERRED_SEND_TIME, p_tempMail.SentOn.ToUniversalTime()));
                    }
                    if (p_tempMail.FlagRequest != null)
                        f_tempMessage.FlagRequest = p_tempMail.FlagRequest;
                    // Zero or negative FlagStatus leaves the status unset. 1 maps to Completed, 2
                    // to Flagged, and any higher value to NotFlagged.
                    if (p_tempMail.FlagStatus > 0)
                    {
                        switch (p_tempMail.FlagStatus)
                        {
                            case 1:
                                f_tempMessage.FlagStatus = FlagStatus.Completed;
                                break;
                            case 2:
                                f_tempMessage.FlagStatus = FlagStatus.Flagged;
                                break;
                            default:
                                f_tempMessage.FlagStatus = FlagStatus.NotFlagged;
                                break;
                        }
                    }
                    // Icon codes 0 to 6 are mapped; any other code leaves FlagIcon unset.
                    switch (p_tempMail.FlagIcon)
                    {
                        case 1:
                            f_tempMessage.FlagIcon = FlagIcon.Green;
                            break;
                        case 2:
                            f_tempMessage.FlagIcon = FlagIcon.Blue;
                            break;
                        case 3:
                            f_tempMessage.FlagIcon = FlagIcon.Yellow;
                            break;
                        case 4:
                            f_tempMessage.FlagIcon = FlagIcon.Red;
                            break;
                        case 5:
                            f_tempMessage.FlagIcon = FlagIcon.Orange;
                            break;
                        case 6:
                            f_tempMessage.FlagIcon = FlagIcon.Purple;
                            break;
                        case 0:
                            f_tempMessage.FlagIcon = FlagIcon.None;
                            break;
                    }
                    if (p_tempMail.TransportMessageHeader != null && p_tempMail.TransportMessageHeader != "")
                    {
                        string[] messageHeaderSeperator = new string[] { "\r\n" };
                        // Headers are split on CRLF with empty lines removed. A folded
                        // continuation line with no colon is dropped, and one that contains a
                        // colon is stored as a header of its own.
                        string[] messageHeader = p_tempMail.TransportMessageHeader.Split(messageHeaderSeperator, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string messageHeaders in messageHeader)
                        {
                            if (!string.IsNullOrEmpty(messageHeaders))
                            {
                                if (messageHeaders.Contains(":"))
                                {
                                    // The key is the text before the first colon, and the value is
                                    // everything after it, leading space included. For example,
                                    // "Subject: Hi" gives key "Subject" and value " Hi".
                                    // "X-Empty:" has an empty value and is skipped.
                                    string myMessageHeaderKey = messageHeaders.Substring(0, messageHeaders.IndexOf(':'));
                                    string myMessageHeaderValue = messageHeaders.Substring(messageHeaders.IndexOf(':') + 1);
                                    if (string.IsNullOrEmpty(myMessageHeaderValue))
                                        continue;
                                    InternetMessageHeader myHeaders = new InternetMessageHeader(myMessageHeaderKey, myMessageHeaderValue);
                                    f_tempMessage.InternetMessageHeaders.Add(myHeaders);
                                }
                            }
                        }
                    }
                    // The follow-up due date is stored as FlagCompleteTime, and only when it is
                    // set.
                    if (p_tempMail.FlagDueBy > DateTime.MinValue)
                        f_tempMessage.FlagCompleteTime = p_tempMail.FlagDueBy;

                    if (f_tempMessage.ToRecipients == null && f_tempMessage.CcRecipients == null && f_tempMessage.From == null && f_tempMessage.BccRecipients == null)
                        f_tempMessage.From.EmailAddress = ("Default@default.com");
                }
                catch (Exception ex)
                {
                    // Both the message and the stack trace are logged under the name
                    // "convertGenericMessage". The method then continues and returns the partial
                    // message.
                    m_objLogFile.LogError("EwsEngine", "convertGenericMessage", ex.Message);
                    m_objLogFile.LogError("EwsEngine", "convertGenericMessage", ex.StackTrace);
                }
                finally
                {
                    tempMailbox = null;
                }
            }
            return f_tempMessage;
        }
        
        /// <summary>
        /// Parses a raw transport header block with MailManipulator and adds every value of every
        /// parsed header to the message. A header name with several values produces several
        /// InternetMessageHeader entries with the same name.
        /// </summary>
        private void AddMessageHeader(ref Message f_tempMessage, string p_transpostString)
        {
            MailManipulator objMail = new MailManipulator();
            Dictionary<string, ArrayList> objMessageHeaders = new Dictionary<string, ArrayList>();
            try
            {
                // The parser fills a dictionary keyed by header name, with an ArrayList of values
                // for each name.
                objMail.getInternetHeaderProps(p_transpostString, out objMessageHeaders, true);

                foreach (string internetHeaders in objMessageHeaders.Keys)
                {
                    try
                    {
                        foreach (string InternetHeaderValues in objMessageHeaders[internetHeaders])
                        {
                            // A failure adding one header value is ignored, so the remaining
                            // values and headers are still added. Only a failure in parsing itself
                            // reaches the log.
                            try
                            {
                                f_tempMessage.InternetMessageHeaders.Add(new InternetMessageHeader(internetHeaders, InternetHeaderValues));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception){
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("EwsEngine", "AddMessageHeader", ex.Message);
                m_objLogFile.LogError("EwsEngine", "AddMessageHeader", ex.StackTrace);
            }
        }
        
        
        /// <summary>
        /// Chooses the folder that later writes go to, and records it in m_DestinationFolderID.
        /// When parentId can be fetched, m_DestinationFolderID becomes parentId and the method
        /// returns null. Only the fallback path returns a FolderId. f_bIsFolderCreated and
        /// p_objFolder are not read.
        /// </summary>
        public FolderId GetCurrentFolderID(FolderId parentId,
        string currentFoldName, bool f_bIsFolderCreated, TORTEZA.SysMessagingItems.Folder p_objFolder)
        {
            FolderId currentFolderId = null;
            
            try
            {
                Folder tempFolder = null;
                // If GetFolder returns null without throwing, neither the field nor the return
                // value is set.
                tempFolder = m_services.GetFolder(parentId);
                if (tempFolder != null)
                    m_DestinationFolderID = parentId;
             } 
            catch (Exception)
            {
                FindFolderResponse findResponse;
                // The fallback runs only when fetching parentId throws. It lists every folder
                // below the message root, at all depths. Exceptions raised here are not caught and
                // reach the caller.
                findResponse = m_services.FindFolder(
                                    StandardFolder.MsgFolderRoot, FolderQueryTraversal.Deep);

                for (int i = 0; i < findResponse.Folders.Count; i++)
                {
                    // The name comparison is an exact, case-sensitive string equality, and the
                    // first match in the server's result order wins. Two folders with the same
                    // name in different branches cannot be told apart.
                    if (currentFoldName == findResponse.Folders[i].DisplayName)
                    {
                        currentFolderId = findResponse.Folders[i].FolderId;
                        m_DestinationFolderID = currentFolderId;
                        break;
                    }
                }
                if (currentFolderId == null)
                {
                    // When no folder has that name, a new one is created directly under the
                    // message root, not under parentId.
                    currentFolderId = m_services.CreateFolder(currentFoldName, StandardFolder.MsgFolderRoot);
                    m_DestinationFolderID = currentFolderId;
                }
            }
            return currentFolderId;
        }

        #region internal/public Functions
        #region addFolder
        /// <summary>
        /// Add folder (with parent structure) to the EWS server.
        /// </summary>
        /// <param name="p_objFolder">Generic folder object</param>
        /// <returns>bool for successful completion</returns>
        internal bool AddFolder(TORTEZA.SysMessagingItems.Folder p_objFolder)
        {
             
            bool bSuccess = false;

            Folder addedFolder = null;
            string[] seperator = { "\\" };
            try
            {
                // The retry counter is reset before getFolder, which may read it.
                m_RetryCount = 1;
                addedFolder = getFolder(p_objFolder);                
                // Empty segments are removed, so leading, trailing or doubled backslashes do not
                // produce empty path parts. A null m_folderPath throws here, is logged, and makes
                // the method return false.
                string[] tmpFolderPathArray = p_objFolder.m_folderPath.Split(seperator, StringSplitOptions.RemoveEmptyEntries);
                if (addedFolder != null)
                {
                    string sFolderPath = "";
                    // The key rebuilds the path with a leading backslash, and each character from
                    // Path.GetInvalidPathChars becomes '_'. For example, "\\Inbox\\\\Projects\\"
                    // becomes "\Inbox\Projects".
                    foreach (string tString in tmpFolderPathArray)
                    {
                        string tempResultString = tString;
                        char[] invalidFileChars = Path.GetInvalidPathChars();
                        foreach (char invalidChar in invalidFileChars)
                        {
                            tempResultString = tempResultString.Replace(invalidChar, '_');
                        }

                        sFolderPath = sFolderPath + "\\" + tempResultString;
                    }
                    // An existing key keeps its first FolderId, so adding the same path twice
                    // neither throws nor replaces the stored id.
                    if (!m_objFolderColl.ContainsKey(sFolderPath))
                        m_objFolderColl.Add(sFolderPath, addedFolder.FolderId);
                    // Success depends only on getFolder returning a folder; it does not depend on
                    // whether a new key was added.
                    bSuccess = true;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("EwsEngine", "AddFolder", ex.Message);
                m_objLogFile.LogError("EwsEngine", "AddFolder", ex.StackTrace);
            }
             

            return bSuccess;
        }
        #endregion addFolder
        #endregion
    }
}
