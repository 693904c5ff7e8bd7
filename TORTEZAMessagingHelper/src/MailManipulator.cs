using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MimeKit;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.MessagingHelper
{
    /// <summary>
    /// Turns a mail of the item model into an EML file (built with MimeKit), converts RTF bodies to
    /// HTML (with RtfPipe) and splits a block of internet headers into names and values.
    /// </summary>
    public class MailManipulator
    {
        #region Variables

        // Headers MimeKit sets itself from the mail's fields (or that describe the body it builds);
        // the same names in the mail's transport headers are not copied.
        private static readonly string[] m_arrStandardHeaders =
        {
            "From", "Sender", "To", "Cc", "Bcc", "Subject", "Date", "Message-ID", "MIME-Version",
            "Importance", "X-Priority", "Priority"
        };

        // Addresses must have a domain, so display names alone and Exchange X.500 names are skipped.
        private static readonly ParserOptions m_objAddressOptions = new ParserOptions { AllowAddressesWithoutDomain = false };

        private static readonly Logger.ExceptionLogger m_objLogFile =
            new Logger.ExceptionLogger(Path.Combine(Path.GetTempPath(), "TORTEZAMessagingHelper.log"));

        // What the last conversion built; release_attachment_Data frees it.
        private MimeMessage m_objMimeMessage;
        private List<byte[]> m_lstAttachmentData = new List<byte[]>();

        #endregion

        #region EML

        /// <summary>
        /// Writes the mail as an EML file. With no path given, a new file named by a Guid is made
        /// under p_strTempPath. The path written is stored in p_objMail.m_strEMLFilePath.
        /// Errors are thrown to the caller.
        /// </summary>
        public void convertEmailItemToEml(ref Mail p_objMail, string p_strEMLPath, string p_strTempPath)
        {
            if (p_objMail == null)
                throw new ArgumentNullException("p_objMail");

            string strPath = p_strEMLPath;
            if (string.IsNullOrEmpty(strPath))
            {
                string strDir = string.IsNullOrEmpty(p_strTempPath) ? Path.GetTempPath() : p_strTempPath;
                Directory.CreateDirectory(strDir);
                strPath = Path.Combine(strDir, Guid.NewGuid().ToString() + ".eml");
            }
            else
            {
                string strDir = Path.GetDirectoryName(Path.GetFullPath(strPath));
                if (!string.IsNullOrEmpty(strDir))
                    Directory.CreateDirectory(strDir);
            }

            release_attachment_Data();
            m_objMimeMessage = BuildMimeMessage(p_objMail);
            // 7-bit transfer encodings keep the file plain ASCII.
            m_objMimeMessage.Prepare(EncodingConstraint.SevenBit);
            m_objMimeMessage.WriteTo(strPath);
            p_objMail.m_strEMLFilePath = strPath;
        }

        /// <summary>
        /// Frees what the last conversion built: the MIME message and the attachment data.
        /// </summary>
        public void release_attachment_Data()
        {
            try
            {
                if (m_objMimeMessage != null)
                    m_objMimeMessage.Dispose();
            }
            catch (Exception ex)
            {
                Log("release_attachment_Data", ex);
            }
            m_objMimeMessage = null;
            m_lstAttachmentData.Clear();
        }

        private MimeMessage BuildMimeMessage(Mail p_objMail)
        {
            MimeMessage objMessage = new MimeMessage();

            AddSender(objMessage, p_objMail);
            AddAddresses(objMessage.To, p_objMail.To);
            AddAddresses(objMessage.Cc, p_objMail.CC);
            AddAddresses(objMessage.Bcc, p_objMail.BCC);
            objMessage.Subject = CleanText(p_objMail.Subject) ?? "";

            if (p_objMail.SentOn > DateTime.MinValue)
                objMessage.Date = new DateTimeOffset(p_objMail.SentOn);
            else if (p_objMail.ReceivedDateTime > DateTime.MinValue)
                objMessage.Date = new DateTimeOffset(p_objMail.ReceivedDateTime);

            switch (p_objMail.Importance)
            {
                case 0:
                    objMessage.Importance = MessageImportance.Low;
                    objMessage.XPriority = XMessagePriority.Low;
                    break;
                case 2:
                    objMessage.Importance = MessageImportance.High;
                    objMessage.XPriority = XMessagePriority.High;
                    break;
            }

            AddTransportHeaders(objMessage, p_objMail.TransportMessageHeader);

            BodyBuilder objBuilder = new BodyBuilder();
            string strHtml = GetHtmlBody(p_objMail);
            if (!string.IsNullOrEmpty(strHtml))
                objBuilder.HtmlBody = strHtml;
            else
                objBuilder.TextBody = CleanText(p_objMail.Body) ?? "";

            if (p_objMail.Attachments != null)
            {
                int intIndex = 0;
                foreach (object objItem in p_objMail.Attachments)
                {
                    intIndex++;
                    TORTEZA.SysMessagingItems.Attachment objAttachment = objItem as TORTEZA.SysMessagingItems.Attachment;
                    if (objAttachment == null)
                        continue;

                    if (objAttachment.IsEmbeded)
                    {
                        Mail objEmbedded = objAttachment.EmbeddedMessage as Mail;
                        if (objEmbedded == null)
                            continue; // other embedded kinds are not written into the EML
                        MessagePart objPart = new MessagePart();
                        objPart.Message = BuildMimeMessage(objEmbedded);
                        objPart.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment);
                        string strName = !string.IsNullOrEmpty(objAttachment.FileName) ? objAttachment.FileName : objEmbedded.Subject;
                        if (!string.IsNullOrEmpty(strName))
                            objPart.ContentDisposition.FileName = strName;
                        objBuilder.Attachments.Add(objPart);
                    }
                    else if (objAttachment.AsArray != null)
                    {
                        string strName = !string.IsNullOrEmpty(objAttachment.FileName) ? objAttachment.FileName : "attachment" + intIndex + ".dat";
                        MimeEntity objEntity = objBuilder.Attachments.Add(strName, objAttachment.AsArray);
                        if (!string.IsNullOrEmpty(objAttachment.ContentID))
                            objEntity.ContentId = objAttachment.ContentID.Trim('<', '>', ' ');
                        m_lstAttachmentData.Add(objAttachment.AsArray);
                    }
                }
            }

            objMessage.Body = objBuilder.ToMessageBody();
            return objMessage;
        }

        private void AddSender(MimeMessage p_objMessage, Mail p_objMail)
        {
            string strAddress = CleanText(p_objMail.SenderEmailAddress);
            string strName = CleanText(p_objMail.SenderName);
            if (string.IsNullOrEmpty(strAddress))
                return;

            MailboxAddress objSender;
            if (MailboxAddress.TryParse(m_objAddressOptions, strAddress, out objSender))
            {
                if (!string.IsNullOrEmpty(strName))
                    objSender.Name = strName;
                p_objMessage.From.Add(objSender);
            }
        }

        // An entry of the ';' list may be a bare address or "Name <addr>"; what does not parse is skipped.
        private static void AddAddresses(InternetAddressList p_objList, string p_strAddresses)
        {
            p_strAddresses = CleanText(p_strAddresses);
            if (string.IsNullOrEmpty(p_strAddresses))
                return;

            foreach (string strEntry in p_strAddresses.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string strTrimmed = strEntry.Trim();
                if (strTrimmed.Length == 0)
                    continue;

                MailboxAddress objMailbox;
                InternetAddressList objParsed;
                if (MailboxAddress.TryParse(m_objAddressOptions, strTrimmed, out objMailbox))
                    p_objList.Add(objMailbox);
                else if (InternetAddressList.TryParse(m_objAddressOptions, strTrimmed, out objParsed))
                    p_objList.AddRange(objParsed);
            }
        }

        // HTMLBody, else the HTML bytes in their code page, else the RTF body converted to HTML.
        private string GetHtmlBody(Mail p_objMail)
        {
            if (!string.IsNullOrEmpty(p_objMail.HTMLBody))
                return CleanText(p_objMail.HTMLBody);

            if (p_objMail.ByteArrHtmlBody != null && p_objMail.ByteArrHtmlBody.Length > 0)
            {
                Encoding objEncoding = Encoding.UTF8;
                try
                {
                    if (p_objMail.InternetCodepage > 0)
                        objEncoding = Encoding.GetEncoding(p_objMail.InternetCodepage);
                }
                catch (Exception ex)
                {
                    Log("GetHtmlBody", ex);
                }
                return CleanText(objEncoding.GetString(p_objMail.ByteArrHtmlBody));
            }

            if (!string.IsNullOrEmpty(p_objMail.RTFBody))
                return Convert_RTF_to_HTML(p_objMail.RTFBody);

            return null;
        }

        private void AddTransportHeaders(MimeMessage p_objMessage, string p_strHeaders)
        {
            if (string.IsNullOrEmpty(p_strHeaders))
                return;

            Dictionary<string, ArrayList> objHeaders;
            getInternetHeaderProps(CleanText(p_strHeaders), out objHeaders, true);
            foreach (KeyValuePair<string, ArrayList> objPair in objHeaders)
            {
                if (IsStandardHeader(objPair.Key))
                    continue;
                foreach (string strValue in objPair.Value)
                {
                    try
                    {
                        p_objMessage.Headers.Add(objPair.Key, strValue);
                    }
                    catch (Exception ex)
                    {
                        // a name MimeKit does not accept is left out
                        Log("AddTransportHeaders", ex);
                    }
                }
            }
        }

        private static bool IsStandardHeader(string p_strName)
        {
            if (p_strName.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                return true;
            foreach (string strName in m_arrStandardHeaders)
            {
                if (string.Equals(strName, p_strName, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        private static string CleanText(string p_strText)
        {
            return p_strText == null ? null : p_strText.Replace("\0", "");
        }

        #endregion

        #region RTF

        /// <summary>
        /// Converts RTF to HTML, handed on to RtfPipe. Returns null when the text is not RTF or the
        /// conversion fails.
        /// </summary>
        public string Convert_RTF_to_HTML(string p_strRtf)
        {
            try
            {
                if (string.IsNullOrEmpty(p_strRtf))
                    return null;
                string strRtf = p_strRtf.Replace("\0", "").TrimStart();
                if (!strRtf.StartsWith("{\\rtf", StringComparison.Ordinal))
                    return null;
                return RtfPipe.Rtf.ToHtml(strRtf);
            }
            catch (Exception ex)
            {
                Log("Convert_RTF_to_HTML", ex);
                return null;
            }
        }

        #endregion

        #region Headers

        /// <summary>
        /// Splits a header block ("Name: value" lines, CRLF or LF) into names and their values, in
        /// order. Continuation lines (starting with a space or tab) are joined to the previous value
        /// with one space when p_blnUnfold is true, else kept with their line break. Names keep the
        /// case of their first appearance (lookup ignores case); values are trimmed; lines without
        /// ':' are ignored; an empty line after the headers ends the block.
        /// </summary>
        public void getInternetHeaderProps(string p_strHeaders, out Dictionary<string, ArrayList> p_objHeaders, bool p_blnUnfold)
        {
            p_objHeaders = new Dictionary<string, ArrayList>(StringComparer.OrdinalIgnoreCase);
            try
            {
                if (string.IsNullOrEmpty(p_strHeaders))
                    return;

                ArrayList objCurrentList = null; // values of the header the last line belonged to
                foreach (string strRawLine in p_strHeaders.Split('\n'))
                {
                    string strLine = strRawLine.TrimEnd('\r');

                    if (strLine.Trim().Length == 0)
                    {
                        if (p_objHeaders.Count > 0)
                            break;
                        continue;
                    }

                    if (strLine[0] == ' ' || strLine[0] == '\t')
                    {
                        if (objCurrentList == null)
                            continue;
                        int intLast = objCurrentList.Count - 1;
                        if (p_blnUnfold)
                            objCurrentList[intLast] = ((string)objCurrentList[intLast] + " " + strLine.Trim()).Trim();
                        else
                            objCurrentList[intLast] = (string)objCurrentList[intLast] + "\r\n" + strLine.TrimEnd();
                        continue;
                    }

                    objCurrentList = null;
                    int intColon = strLine.IndexOf(':');
                    if (intColon <= 0)
                        continue;
                    string strName = strLine.Substring(0, intColon).Trim();
                    if (strName.Length == 0 || strName.IndexOf(' ') >= 0 || strName.IndexOf('\t') >= 0)
                        continue;

                    ArrayList objValues;
                    if (!p_objHeaders.TryGetValue(strName, out objValues))
                    {
                        objValues = new ArrayList();
                        p_objHeaders.Add(strName, objValues);
                    }
                    objValues.Add(strLine.Substring(intColon + 1).Trim());
                    objCurrentList = objValues;
                }
            }
            catch (Exception ex)
            {
                Log("getInternetHeaderProps", ex);
            }
        }

        #endregion

        private static void Log(string p_strMethod, Exception p_objException)
        {
            try
            {
                m_objLogFile.LogError("MailManipulator", p_strMethod, p_objException);
            }
            catch (Exception)
            {
            }
        }
    }
}
