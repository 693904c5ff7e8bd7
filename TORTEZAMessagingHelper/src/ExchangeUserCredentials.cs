namespace TORTEZA.Writer.SysWriterCommon
{
    public enum ExchangeVersion
    {
        Exchange_Server_2007,
        Exchange_Server_2010,
        Exchange_Server_2013,
        Exchange_Server_2016
    }

    /// <summary>
    /// User name and password of an account.
    /// </summary>
    public class UserCredentials
    {
        public string UserName;
        public string Password;
    }

    /// <summary>
    /// How to reach a mailbox: the admin account, the servers, and the mailbox account.
    /// </summary>
    public class ExchangeUserCredentials
    {
        public UserCredentials UserAdmin = new UserCredentials();
        /// <summary>
        /// Exchange server; empty for Office 365.
        /// </summary>
        public string ExchangeServerIP;
        /// <summary>
        /// Directory server, asked for the SMTP address when UserSMTPAdd is not given.
        /// </summary>
        public string ExchangeActDirIP;
        public ExchangeVersion ExchangeVersion = ExchangeVersion.Exchange_Server_2013;
        /// <summary>
        /// Account name of the mailbox.
        /// </summary>
        public string SamAccountName;
        public string UserSMTPAdd;
        public bool UseImpersonation;
    }
}
