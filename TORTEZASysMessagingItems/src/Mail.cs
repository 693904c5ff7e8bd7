using System;
using System.Collections;
using System.Collections.Generic;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// A mail message.
    /// </summary>
    [System.Serializable()]
    public class Mail : GenericMessageItem
    {
        #region Variables

        private string m_strFolderPath;
        private string m_strTo;
        private string m_strCC;
        private string m_strBCC;
        private string m_strSenderEmailAddress;
        private string m_strSenderName;
        private DateTime m_dtReceivedDateTime;
        private DateTime m_dtSentOn;
        private bool m_blnUnRead;
        private string m_strFlagRequest;
        private int m_intFlagIcon;
        private int m_intInternetCodepage;
        private byte[] m_bytByteArrHtmlBody;
        private string m_strTransportMessageHeader;
        /// <summary>
        /// Id of the mail and its folder
        /// </summary>
        public GenericItemID m_objMailID;
        /// <summary>
        /// Path of the EML file made from the mail
        /// </summary>
        public string m_strEMLFilePath;

        #endregion

        #region Properties

        /// <summary>
        /// Path of the source folder
        /// </summary>
        public string FolderPath
        {
            get { return m_strFolderPath; }
            set { m_strFolderPath = value; }
        }
        /// <summary>
        /// Recipients separated by ';'
        /// </summary>
        public string To
        {
            get { return m_strTo; }
            set { m_strTo = value; }
        }
        /// <summary>
        /// Copy recipients separated by ';'
        /// </summary>
        public string CC
        {
            get { return m_strCC; }
            set { m_strCC = value; }
        }
        /// <summary>
        /// Blind copy recipients separated by ';'
        /// </summary>
        public string BCC
        {
            get { return m_strBCC; }
            set { m_strBCC = value; }
        }
        /// <summary>
        /// Address of the sender
        /// </summary>
        public string SenderEmailAddress
        {
            get { return m_strSenderEmailAddress; }
            set { m_strSenderEmailAddress = value; }
        }
        /// <summary>
        /// Name of the sender
        /// </summary>
        public string SenderName
        {
            get { return m_strSenderName; }
            set { m_strSenderName = value; }
        }
        /// <summary>
        /// When the mail was received
        /// </summary>
        public DateTime ReceivedDateTime
        {
            get { return m_dtReceivedDateTime; }
            set { m_dtReceivedDateTime = value; }
        }
        /// <summary>
        /// When the mail was sent
        /// </summary>
        public DateTime SentOn
        {
            get { return m_dtSentOn; }
            set { m_dtSentOn = value; }
        }
        /// <summary>
        /// True while the mail is unread
        /// </summary>
        public bool UnRead
        {
            get { return m_blnUnRead; }
            set { m_blnUnRead = value; }
        }
        /// <summary>
        /// Text of the follow-up flag
        /// </summary>
        public string FlagRequest
        {
            get { return m_strFlagRequest; }
            set { m_strFlagRequest = value; }
        }
        /// <summary>
        /// 0 none, 1 green, 2 blue, 3 yellow, 4 red, 5 orange, 6 purple
        /// </summary>
        public int FlagIcon
        {
            get { return m_intFlagIcon; }
            set { m_intFlagIcon = value; }
        }
        /// <summary>
        /// Code page of the HTML body bytes
        /// </summary>
        public int InternetCodepage
        {
            get { return m_intInternetCodepage; }
            set { m_intInternetCodepage = value; }
        }
        /// <summary>
        /// HTML body as the bytes of the source
        /// </summary>
        public byte[] ByteArrHtmlBody
        {
            get { return m_bytByteArrHtmlBody; }
            set { m_bytByteArrHtmlBody = value; }
        }
        /// <summary>
        /// Internet headers, one a line
        /// </summary>
        public string TransportMessageHeader
        {
            get { return m_strTransportMessageHeader; }
            set { m_strTransportMessageHeader = value; }
        }

        #endregion
    }
}
