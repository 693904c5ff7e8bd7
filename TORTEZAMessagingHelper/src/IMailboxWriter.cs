using TORTEZA.SysMessagingItems;
using TORTEZA.Writer.SysWriterCommon;

namespace TORTEZA.Writer.MailboxWriter
{
    /// <summary>
    /// A writer of items into a server mailbox.
    /// </summary>
    public interface IMailboxWriter
    {
        bool LogOn(ExchangeUserCredentials p_objCredentials);
        bool AddFolder(Folder p_objFolder);
        bool AddItem(Folder p_objFolder, CreateParams p_objCreateParams);
    }
}
