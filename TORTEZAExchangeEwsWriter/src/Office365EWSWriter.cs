using Independentsoft.Exchange;
using TORTEZA.Writer;
using TORTEZA.Writer.MailboxWriter;
using TORTEZA.Writer.SysWriterCommon;

namespace TORTEZA.ExchangeEwsWriter
{
    /// <summary>
    /// Writes items into an Exchange or Office 365 mailbox over EWS, through EwsEngine.
    /// </summary>
    public class Office365EWSWriter : IMailboxWriter
    {
        private EwsEngine m_objEngine;

        /// <summary>
        /// p_strServer is the Exchange server; empty for Office 365.
        /// </summary>
        public Office365EWSWriter(string p_strTempPath, string p_strServer, Logger.ExceptionLogger p_objLogger)
        {
            EwsEngine.m_objLogFile = p_objLogger;
            if (string.IsNullOrEmpty(p_strServer))
                m_objEngine = new EwsEngine(p_strTempPath, true);
            else
                m_objEngine = new EwsEngine(p_strTempPath);
        }

        public bool LogOn(ExchangeUserCredentials p_objCredentials)
        {
            if (!string.IsNullOrEmpty(p_objCredentials.ExchangeServerIP))
                return m_objEngine.LogOnToExchMailBox(p_objCredentials);
            if (p_objCredentials.UseImpersonation)
                return m_objEngine.LoginO365MailBox(p_objCredentials);
            return m_objEngine.LoginO365MailBox(p_objCredentials, false);
        }

        public bool AddFolder(TORTEZA.SysMessagingItems.Folder p_objFolder)
        {
            return m_objEngine.AddFolder(p_objFolder);
        }

        public bool AddItem(TORTEZA.SysMessagingItems.Folder p_objFolder, CreateParams p_objCreateParams)
        {
            ItemInfo objItemInfo = new ItemInfo();
            FolderId objFolderId = m_objEngine.getFolderID(p_objFolder.m_folderPath);
            // ExportCalender does not add the folder first, so a folder not known yet is added here.
            if (objFolderId == null && m_objEngine.AddFolder(p_objFolder))
                objFolderId = m_objEngine.getFolderID(p_objFolder.m_folderPath);
            return m_objEngine.addItem(objFolderId, p_objCreateParams.objGenericMsgItem, ref objItemInfo);
        }
    }
}
