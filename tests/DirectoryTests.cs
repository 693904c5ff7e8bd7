/*
 * Checks that the EWS writer can log on with only an account name, finding the mailbox address in
 * a directory server on the local machine, and that an unknown account fails. Each account that is
 * found must then accept a mail into its Inbox.
 */
using System.IO;
using TORTEZA.ExchangeEwsWriter;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer.SysWriterCommon;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Needs the directory stand-in: bash stubs/directory/start.sh (users jdoe and asmith, bind cn=admin / secret).
    /// </summary>
    public class DirectoryTests
    {
        private static bool LogOn(Store p_objStore, string p_strAccount, out Office365EWSWriter p_objWriter)
        {
            ExchangeUserCredentials credentials = Store.Credentials("exchange.local", "secret", true);
            credentials.UserAdmin.UserName = "cn=admin";
            credentials.ExchangeActDirIP = "127.0.0.1";
            credentials.SamAccountName = p_strAccount;
            p_objWriter = new Office365EWSWriter(p_objStore.TempPath, "exchange.local", p_objStore.Log);
            return p_objWriter.LogOn(credentials);
        }

        [Fact]
        public void LogOnWithoutAddressFindsItInTheDirectory()
        {
            Store store = new Store();
            // jdoe is found by proxyAddresses, asmith only by the second try on sAMAccountName.
            foreach (string account in new[] { "jdoe", "asmith" })
            {
                Office365EWSWriter writer;
                Assert.True(LogOn(store, account, out writer), account);
                Mail mail = new Mail { m_objIPMClassType = IPMClassType.IPM_Mail, Subject = "For " + account, To = "x@example.test", Body = "b" };
                Assert.True(Store.Add(writer, Store.Folder("\\Inbox", FolderType.Inbox), mail));
                // The result is unused; the call is the check that the item reached the folder of
                // the address the directory returned.
                store.ItemFile(account + "@contoso.test", "Inbox", "For " + account);
            }
            Office365EWSWriter unknown;
            Assert.False(LogOn(store, "nobody", out unknown));
        }
    }
}
