/*
 * Connects to an Exchange mailbox through EWS and maps backslash-separated folder paths to folders
 * in that mailbox, creating any that are missing. The on-premises login builds a Service from the
 * server address, and the Office 365 logins build one after an autodiscover check. Each login then
 * runs a shallow FindFolder on the message root to prove the connection. The Service and the last
 * resolved folder ids live in static fields, so a login has to succeed before getFolder is called,
 * and the parameterless getFolder only re-reads what getFolder(Folder) stored. When no SMTP
 * address is supplied, one is looked up in Active Directory over LDAP.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using Independentsoft.Exchange;
using System.Windows.Forms;
using TORTEZA.SysMessagingItems;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;
using Independentsoft.Exchange.Autodiscover;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using TORTEZA.Writer.SysWriterCommon;
using Folder = Independentsoft.Exchange.Folder;
using DayOfWeek = Independentsoft.Exchange.DayOfWeek;

namespace TORTEZA.ExchangeEwsWriter
{
    partial class EwsEngine
    {
        /// <summary>
        /// Working path given to either constructor.
        /// </summary>
        private String m_tempPath = null;
        string pattern = "";
        string replacement = "";

        internal int m_RetryCount = 1;
        /// <summary>
        /// Starts as the characters the platform reports as invalid in paths; the constructors
        /// reshape it into a regex character class that becomes regEx.
        /// </summary>
        private string m_strInvalidCharacters = new string(System.IO.Path.GetInvalidPathChars());
        Regex regEx = null;



        /// <summary>
        /// Static, so it is shared by every EwsEngine in the process; getFolder(Folder) writes it
        /// and the parameterless getFolder reads and refreshes it.
        /// </summary>
        private static FolderId m_DestinationFolderID;
        internal FolderId m_saveMailInFolder = null;
        private static FolderId m_currentFolderId;
        /// <summary>
        /// Id of the folder last resolved by getFolder(Folder); the parameterless getFolder
        /// re-fetches the folder from this id.
        /// </summary>
        private static FolderId m_tempFolderID;
        private static int m_Index;
        private static bool m_repeatAppintment;
        private NetworkCredential m_networkCredentials;
        public static Logger.ExceptionLogger m_objLogFile;
        private IList<DayOfWeek> m_days = null;
        /// <summary>
        /// The one Service every folder call goes through. Because it is static, each login on any
        /// instance replaces the connection that all instances use.
        /// </summary>
        private static Service m_services = null;
        private static GetServerTimeZonesResponse m_TZresponse;
        private String m_exchangeLink = "";
        /// <summary>
        /// Outcome of the latest login attempt; each login method resets it to false before trying.
        /// </summary>
        private bool m_bExchLogon = false;
        string searchFilter;

        /// <summary>
        /// Maps folder path strings, with invalid path characters turned into '_', to folder ids;
        /// getFolderID reads it with the default, case-sensitive string comparer.
        /// </summary>
        Dictionary<string, FolderId> m_objFolderColl = new Dictionary<string, FolderId>();

        internal EwsEngine(string p_tempPath)
        {
            this.m_tempPath = p_tempPath;
            Application.EnableVisualStyles();

            // Takes '<', '>' and newline out of the invalid set before building the pattern, so
            // the regex does not match them. Wrapping the rest in [ ] makes the pattern match any
            // single remaining character.
            m_strInvalidCharacters = m_strInvalidCharacters.Replace("<", "");
            m_strInvalidCharacters = m_strInvalidCharacters.Replace(">", "");
            m_strInvalidCharacters = m_strInvalidCharacters.Replace("\n", "");
            m_strInvalidCharacters = "[" + m_strInvalidCharacters + "]";
            regEx = new Regex(m_strInvalidCharacters);

        }

        /// <summary>
        /// Either value of p_IsOffice365 yields the same bracketed pattern as the single-argument
        /// constructor.
        /// </summary>
        internal EwsEngine(string p_tempPath, bool p_IsOffice365)
        {
            this.m_tempPath = p_tempPath;
            Application.EnableVisualStyles();

            m_strInvalidCharacters = m_strInvalidCharacters.Replace("<", "");
            m_strInvalidCharacters = m_strInvalidCharacters.Replace(">", "");
            m_strInvalidCharacters = m_strInvalidCharacters.Replace("\n", "");
            if (!p_IsOffice365) m_strInvalidCharacters = "[" + m_strInvalidCharacters + "]";
            else m_strInvalidCharacters = "[" + m_strInvalidCharacters + "]";
            regEx = new Regex(m_strInvalidCharacters);

        }

        internal bool LogOnToExchMailBox(ExchangeUserCredentials p_ExchangeUserCredentials)
        {
            string userEmailAddress = null;

            // Reset first, so every exit through the outer catch still returns false.
            m_bExchLogon = false;

            string f_userSAM = p_ExchangeUserCredentials.SamAccountName;


            // A supplied SMTP address wins; otherwise the directory lookup runs, and it can return
            // null when neither of its passes finds the user.
            if (p_ExchangeUserCredentials.UserSMTPAdd != null)
                userEmailAddress = p_ExchangeUserCredentials.UserSMTPAdd;
            else
                userEmailAddress = getUserSMTPAddress(p_ExchangeUserCredentials);


            // The error log doubles as a trace here, recording which address impersonation will
            // use.
            m_objLogFile.LogError("f_userSMTPaddress : " + userEmailAddress, "", "");

            string username = p_ExchangeUserCredentials.UserAdmin.UserName;
            string password = p_ExchangeUserCredentials.UserAdmin.Password;
            string exchServerIP = p_ExchangeUserCredentials.ExchangeServerIP;

            string exVersion = p_ExchangeUserCredentials.ExchangeVersion.ToString();

            m_networkCredentials = new NetworkCredential(username, password);

            m_exchangeLink = @"https://";
            m_exchangeLink = m_exchangeLink + exchServerIP + "/ews/Exchange.asmx";

            try
            {
                m_services = new Service(m_exchangeLink, m_networkCredentials);

                // With impersonation, requests act on the mailbox of the resolved SMTP address
                // rather than the admin account's own mailbox.
                if (p_ExchangeUserCredentials.UseImpersonation)
                    m_services.ExchangeImpersonation = new Identity(userEmailAddress);


                // Chooses the request version from the enum member's name text.
                // Exchange_Server_2007 maps to 2007 SP1, and any name not listed falls back to
                // Exchange2013.
                switch (exVersion)
                {
                    case "Exchange_Server_2013":
                        m_objLogFile.LogError("1 : Server Version 13", "", "");
                        m_services.RequestServerVersion = RequestServerVersion.Exchange2013;
                        break;
                    case "Exchange_Server_2010":
                        m_services.RequestServerVersion = RequestServerVersion.Exchange2010;
                        break;
                    case "Exchange_Server_2007":
                        m_services.RequestServerVersion = RequestServerVersion.Exchange2007_SP1;
                        break;
                    case "Exchange_Server_2016":
                        m_objLogFile.LogError("Server Version 16", "", "");
                        m_services.RequestServerVersion = RequestServerVersion.Exchange2016;
                        break;
                    default:
                        m_objLogFile.LogError("2 : Server Version 13", "", "");
                        m_services.RequestServerVersion = RequestServerVersion.Exchange2013;
                        break;
                }


                // A shallow FindFolder on the message root is the connection probe: success sets
                // m_bExchLogon, and an exception leaves it false without being logged.
                try
                {
                    FindFolderResponse objFolder = m_services.FindFolder(StandardFolder.MsgFolderRoot, FolderQueryTraversal.Shallow);
                    m_bExchLogon = true;
                }
                catch (Exception ex)
                {
                    m_bExchLogon = false;
                }




            }
            catch (Exception objE)
            {
                // Failures while building the Service or setting impersonation are logged here,
                // and the method returns false.
                m_objLogFile.LogError("LogOnToExchMailBox", "LogOnToExchMailBox", objE.Message);
                m_objLogFile.LogError("LogOnToExchMailBox", "LogOnToExchMailBox", objE.StackTrace);
            }



            return m_bExchLogon;
        }

        internal bool LoginO365MailBox(ExchangeUserCredentials p_ExchangeUserCredentials)
        {
            // Reset up front, so a missing autodiscover setting or a failed probe returns false.
            m_bExchLogon = false;
            try
            {
                string f_userSAM = p_ExchangeUserCredentials.SamAccountName;
                string username = p_ExchangeUserCredentials.UserAdmin.UserName;
                string password = p_ExchangeUserCredentials.UserAdmin.Password;
                string exchServerIP = p_ExchangeUserCredentials.ExchangeServerIP;

                string exVersion = p_ExchangeUserCredentials.ExchangeVersion.ToString();

                m_networkCredentials = new NetworkCredential(username, password);

                // Autodiscover for the admin user's external EWS URL works only as a gate. The
                // setting just has to be present, because the Service below is built against the
                // fixed Office 365 endpoint.
                AutodiscoverService service = new AutodiscoverService("https://autodiscover-s.outlook.com/Autodiscover/Autodiscover.xml", m_networkCredentials);

                IList<UserSettingName> settings = new List<UserSettingName>();
                settings.Add(UserSettingName.ExternalEwsUrl);

                GetUserSettingsResponse response = service.GetUserSettings(username, settings);

                // An empty UserResponses list or a null setting skips the connection entirely,
                // returning false without an exception.
                if (response.UserResponses.Count > 0)
                {
                    UserResponse userResponse = response.UserResponses[0];
                    UserSetting setting = userResponse.UserSettings[UserSettingName.ExternalEwsUrl];
                    if (setting != null)
                    {
                        m_services = new Service("https://outlook.office365.com/EWS/Exchange.asmx", m_networkCredentials);
                        // Office 365 uses a fixed Exchange2013 request version whatever
                        // ExchangeVersion holds.
                        m_services.RequestServerVersion = RequestServerVersion.Exchange2013;
                        // Impersonation here uses the SAM account name as the identity, not the
                        // SMTP address the on-premises login uses.
                        m_services.ExchangeImpersonation = new Identity(f_userSAM);

                            try
                            {
                                // Same root-folder probe as the on-premises login; only its
                                // success sets m_bExchLogon.
                                FindFolderResponse objFolder = m_services.FindFolder(StandardFolder.MsgFolderRoot, FolderQueryTraversal.Shallow);
                                m_bExchLogon = true;
                            }
                            catch (Exception ex)
                            {
                                m_bExchLogon = false;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // Autodiscover or connection errors are logged and end the method with false
                // directly.
                m_objLogFile.LogError("EwsEngine", "LoginO365MailBox", ex.Message);
                m_objLogFile.LogError("EwsEngine", "LoginO365MailBox", ex.StackTrace);
                return false;
            }
            

            return m_bExchLogon;

        }

        #region LoginO365MailBoxImpersonation
        /// <summary>
        /// This method for login purpose to Office 365 online mailbox
        /// </summary>

        internal bool LoginO365MailBox(ExchangeUserCredentials p_ExchangeUserCredentials, bool p_ISOffice365UserImpersonation)
        {
            // Same flow as the single-argument overload. The differences are that impersonation is
            // optional and, when on, uses the admin's own user name as the identity.
            m_bExchLogon = false;

            try
            {
                {
                    string username = p_ExchangeUserCredentials.UserAdmin.UserName;
                    string password = p_ExchangeUserCredentials.UserAdmin.Password;
                    string exchServerIP = p_ExchangeUserCredentials.ExchangeServerIP;

                    string exVersion = p_ExchangeUserCredentials.ExchangeVersion.ToString();

                    m_networkCredentials = new NetworkCredential(username, password);

                    AutodiscoverService service = new AutodiscoverService("https://autodiscover-s.outlook.com/Autodiscover/Autodiscover.xml", m_networkCredentials);

                    IList<UserSettingName> settings = new List<UserSettingName>();
                    settings.Add(UserSettingName.ExternalEwsUrl);

                    // The autodiscover request is made for the admin user name, and a response
                    // without the ExternalEwsUrl setting leaves the login false.
                    GetUserSettingsResponse response = service.GetUserSettings(username, settings);

                    if (response.UserResponses.Count > 0)
                    {
                        UserResponse userResponse = response.UserResponses[0];
                        UserSetting setting = userResponse.UserSettings[UserSettingName.ExternalEwsUrl];
                        if (setting != null)
                        {
                            m_services = new Service("https://outlook.office365.com/EWS/Exchange.asmx", m_networkCredentials);
                            // When the flag is false, requests run as the admin account itself
                            // with no impersonation header.
                            if (p_ISOffice365UserImpersonation)
                            {
                                m_services.ExchangeImpersonation = new Identity(username);
                            }


                                m_services.RequestServerVersion = RequestServerVersion.Exchange2013;

                            try
                            {
                                // Connection probe; an exception is swallowed and leaves the
                                // result false.
                                FindFolderResponse objFolder = m_services.FindFolder(StandardFolder.MsgFolderRoot, FolderQueryTraversal.Shallow);
                                m_bExchLogon = true;
                            }
                            catch (Exception ex)
                            {
                                m_bExchLogon = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged failures end the method with false without reaching the final return.
                m_objLogFile.LogError("EwsEngine", "LoginO365MailBox", ex.Message);
                m_objLogFile.LogError("EwsEngine", "LoginO365MailBox", ex.StackTrace);
                return false;
            }

            return m_bExchLogon;

        }
        #endregion

        /// <summary>
        /// Looks up a user's primary SMTP address in Active Directory in two passes, returning the
        /// first address found or null. NoInlining keeps the method as its own frame in stack
        /// traces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getUserSMTPAddress(ExchangeUserCredentials p_ExchangeUserCredentials)
        {
            String MailAddress = null;

            string f_userSAM = p_ExchangeUserCredentials.SamAccountName;
            string username = p_ExchangeUserCredentials.UserAdmin.UserName;
            string password = p_ExchangeUserCredentials.UserAdmin.Password;
            string actDirIP = p_ExchangeUserCredentials.ExchangeActDirIP;

            string ldapLink = "LDAP://";
            ldapLink += actDirIP;

            try
            {
                using DirectoryEntry directoryEntry = new DirectoryEntry(ldapLink, username, password);
                using DirectorySearcher searcher = new DirectorySearcher("(&(mailnickname=*)(objectCategory=person))");
                // Binds the search to the directory root authenticated as the admin account, and
                // searches the whole subtree below it.
                searcher.SearchRoot = directoryEntry;
                searcher.SearchScope = System.DirectoryServices.SearchScope.Subtree;
                using SearchResultCollection accountResults = searcher.FindAll();
                // First pass: scans every person object that has a mail nickname. It accepts one
                // whose first proxy address equals "SMTP:" plus the SAM value, ignoring case. A
                // SAM value X matches only when proxyAddresses[0] reads SMTP:X.
                foreach (System.DirectoryServices.SearchResult accountResult in accountResults)
                {
                    ResultPropertyCollection accountProperties = accountResult.Properties;
                    ResultPropertyValueCollection fullname = accountProperties["name"];
                    ResultPropertyValueCollection emailaddresses = accountProperties["proxyAddresses"];
                    ResultPropertyValueCollection legacyExchangeDN = accountProperties["legacyExchangeDN"];
                    ResultPropertyValueCollection sAMAccountName = accountProperties["samaccountname"];
                    // The Count check comes first, so entries with no proxy addresses are skipped
                    // before indexing [0].
                    if (emailaddresses.Count > 0 && string.Compare(("SMTP:" + f_userSAM), emailaddresses[0].ToString(), true) == 0)
                    {
                        for (int i = 0; i < emailaddresses.Count; i++)
                        {
                            string res = emailaddresses[i].ToString();
                            // StartsWith is case-sensitive, so only the uppercase primary-address
                            // prefix matches and lowercase secondary "smtp:" entries are passed
                            // over.
                            if (res.StartsWith("SMTP:"))
                            {
                                if (emailaddresses[i].ToString().Contains(":"))
                                {
                                    // Keeps everything after the first colon: "SMTP:X" gives "X".
                                    // Returning here stops the scan at the first primary address.
                                    MailAddress = emailaddresses[i].ToString().Substring(emailaddresses[i].ToString().IndexOf(":") + 1, emailaddresses[i].ToString().Length - (emailaddresses[i].ToString().IndexOf(":") + 1));
                                    return MailAddress;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception objE)
            {
                // A failure in the first pass is logged, and MailAddress stays null, so the second
                // pass runs.
                m_objLogFile.LogError("getUserSMTPAddress", "getUserSMTPAddress", objE.Message);
                m_objLogFile.LogError("getUserSMTPAddress", "getUserSMTPAddress", objE.StackTrace);
            }
            try
            {
                // Second pass runs only when the first found nothing. It searches for a user
                // object whose sAMAccountName equals the escaped SAM value and reads that entry's
                // mail attribute.
                if (MailAddress == null || MailAddress == "")
                { 
                    //second try, using samAccountName
                    string domainAndUsername = null;
                    m_objLogFile.LogError("EwsEngine", "->getUserSMTPAddress(): +  second Try ", "");
                    using DirectoryEntry directoryEntry = new DirectoryEntry(ldapLink, username, password);
                    using DirectorySearcher searcher = new DirectorySearcher(directoryEntry,"(&(objectClass=USER)(sAMAccountName=" + EscapeLdapFilterValue(f_userSAM) + "))", new string[0], System.DirectoryServices.SearchScope.Subtree);
                    // FindOne returns null when no user matches. GetDirectoryEntry on that null
                    // then throws into the catch below, so the method logs it and returns null.
                    SearchResult result = searcher.FindOne();
                        using DirectoryEntry entry = result.GetDirectoryEntry();
                  
                        if (entry.Properties["sAMAccountName"].Value != null) 
                        domainAndUsername = entry.Properties["sAMAccountName"].Value.ToString();
                        // The names are compared case-insensitively through ToUpper. If the entry
                        // has no mail value, calling ToString on it throws into the catch and the
                        // address stays null.
                        if (!string.IsNullOrEmpty(domainAndUsername) && domainAndUsername.ToUpper() == f_userSAM.ToUpper())
                        MailAddress = entry.Properties["mail"].Value.ToString();
                    
                }
                else
                {
                    // First pass succeeded; logs the address it found.
                    m_objLogFile.LogError("EwsEngine", "->getUserSMTPAddress(): +   User SMTP Found", MailAddress);

                }
            }
            catch (Exception objE)
            {
                m_objLogFile.LogError("getUserSMTPAddress", "getUserSMTPAddress", objE.Message);
                m_objLogFile.LogError("getUserSMTPAddress", "getUserSMTPAddress", objE.StackTrace);
            }
            // Null when both passes fail; the on-premises login then uses that null as the
            // impersonation identity.
            return MailAddress;
        }

        /// <summary>
        /// Escapes the five LDAP filter metacharacters as a backslash plus two hex digits, so
        /// "a*(b)" becomes "a\2a\28b\29". Other characters pass through unchanged, and null returns
        /// null.
        /// </summary>
        private static string EscapeLdapFilterValue(string p_value)
        {
            if (p_value == null)
                return null;

            StringBuilder escaped = new StringBuilder();
            foreach (char c in p_value)
            {
                switch (c)
                {
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(c); break;
                }
            }
            return escaped.ToString();
        }

        #region ValidateRedirectionUrlCallback
        /// <summary>
        /// This call back method for Office 365 
        /// </summary>

        static bool RedirectionUrlValidationCallback(string redirectionUrl)
        {
            // The default for the validation callback is to reject the URL.
            bool result = false;

            // Validate the contents of the redirection URL. In this simple validation
            // callback, the redirection URL is considered valid if it is using HTTPS
            // to encrypt the authentication credentials.
            Uri redirectionUri = new Uri(redirectionUrl);
            // Uri.Scheme is lowercase, so an uppercase HTTPS prefix also passes. A malformed URL
            // throws from the Uri constructor before this check.
            if (redirectionUri.Scheme == "https")
            {
                result = true;
            }
            return result;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Folder getFolder(TORTEZA.SysMessagingItems.Folder p_objFolder)
        {
            Folder exFolder = null;
            Folder destExFolder = null;
            FolderId destinationFolderID = null;
            IList<PropertyPath> folderPropertyPathCollection = new List<PropertyPath>();
            FindFolderResponse folderExists = null;
            FolderId parentFolderID = null;
            bool flg_Exists = false;
            String[] pathAry = null;
            String tempFolderName = string.Empty;
            string tempString = string.Empty;
            int tempInt = 0;

            try
            {
                // Only FolderId is requested in the final GetFolder, so the returned Folder
                // carries its id rather than a full property set.
                folderPropertyPathCollection.Add(FolderPropertyPath.FolderId);

                // Splits on backslash and drops empty segments: "\Inbox\\Projects\" gives
                // ["Inbox", "Projects"]. An empty path skips the loop and leaves
                // destinationFolderID null for the final GetFolder.
                pathAry = p_objFolder.m_folderPath.Split(new String[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                for (tempInt = 0; tempInt < pathAry.Length; tempInt++)
                {
                    tempFolderName = pathAry[tempInt];
                    flg_Exists = false;
                    destinationFolderID = null;
                    // Names over 255 characters are cut to 255, and the cut name is written back
                    // into pathAry so that any folder created later uses it too.
                    if (tempFolderName.Length > 255)
                        tempFolderName = pathAry[tempInt] = tempFolderName.Substring(0, 255);

                    // The first segment is searched directly under the message folder root, and
                    // each later segment under the folder matched or created for the previous one.
                    if (parentFolderID != null)
                    {
                        try
                        {
                            folderExists = m_services.FindFolder(parentFolderID, FolderQueryTraversal.Shallow);
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError("EwsEngine", "getFolder", ex.Message);
                            m_objLogFile.LogError("EwsEngine", "getFolder", ex.StackTrace);
                            // Rethrows so the outer catch logs the error again and returns null.
                            throw;
                        }

                    }
                    else
                    {
                        try
                        {
                            folderExists = m_services.FindFolder(StandardFolder.MsgFolderRoot, FolderQueryTraversal.Shallow);
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError("EwsEngine", "getFolder", ex.Message);
                            m_objLogFile.LogError("EwsEngine", "getFolder", ex.StackTrace);
                            throw;
                        }
                    }

                    // Each invalid path character is replaced with '_' and the result trimmed
                    // before comparing. A segment holding an invalid character c therefore matches
                    // an existing folder whose name has '_' in that place.
                    char[] InvalidPahChars = Path.GetInvalidPathChars();
                    foreach (char invalidPahChar in InvalidPahChars)
                    {
                        tempFolderName = tempFolderName.Replace(invalidPahChar, '_');
                    }
                    tempFolderName = tempFolderName.Trim();
                    // Matches among direct children by display name, ignoring case, and the first
                    // match wins; the matched folder becomes the parent for the next segment.
                    for (int i = 0; i < folderExists.Folders.Count; i++)
                    {
                        if (tempFolderName.Equals(folderExists.Folders[i].DisplayName, StringComparison.OrdinalIgnoreCase))
                        {
                            destinationFolderID = folderExists.Folders[i].FolderId;
                            destExFolder = folderExists.Folders[i];
                            parentFolderID = destinationFolderID;
                            flg_Exists = true;
                            break;
                        }
                    }

                    // A missing intermediate segment is created as a plain mail folder. A missing
                    // last segment gets a folder class chosen by m_FolderType.
                    if (!flg_Exists)
                    {
                        if (tempInt == pathAry.Length - 1)
                        {
                            // For a one-segment path there is no parent yet, so a Calendar,
                            // Contacts, Diary or Task folder goes under its matching standard
                            // folder. Inbox, Outbox and Other go under the message root. A
                            // FolderType not listed creates nothing and leaves the id null.
                            switch (p_objFolder.m_FolderType)
                            {
                                case FolderType.Calendar:
                                    {
                                        tempString = pathAry[tempInt];
                                        char[] invalidPathChars = Path.GetInvalidPathChars();
                                        foreach (char invalidPathChar in invalidPathChars)
                                        {
                                            tempString = tempString.Replace(invalidPathChar, '_');
                                        }
                                        tempString = tempString.Trim();
                                        if (destinationFolderID == null)
                                        {
                                            destExFolder = new CalendarFolder(tempString);
                                            if (parentFolderID != null)
                                                destinationFolderID = m_services.CreateFolder(destExFolder, parentFolderID);
                                            else
                                                destinationFolderID = m_services.CreateFolder(destExFolder, StandardFolder.Calendar);
                                        }
                                    }
                                    break;
                                // Distribution lists are stored in contact folders, so both types
                                // create a ContactsFolder.
                                case FolderType.Contacts:
                                case FolderType.Distributionlist:
                                    {
                                        tempString = pathAry[tempInt];
                                        char[] invalidPathChars = Path.GetInvalidPathChars();
                                        foreach (char invalidPathChar in invalidPathChars)
                                        {
                                            tempString = tempString.Replace(invalidPathChar, '_');
                                        }
                                        tempString = tempString.Trim();
                                        if (destinationFolderID == null)
                                        {
                                            destExFolder = new ContactsFolder(tempString);
                                            if (parentFolderID != null)
                                                destinationFolderID = m_services.CreateFolder(destExFolder, parentFolderID);
                                            else
                                                destinationFolderID = m_services.CreateFolder(destExFolder, StandardFolder.Contacts);
                                        }
                                    }
                                    break;
                                case FolderType.Diary:
                                    {
                                        tempString = pathAry[tempInt];
                                        char[] invalidPathChars = Path.GetInvalidPathChars();
                                        foreach (char invalidPathChar in invalidPathChars)
                                        {
                                            tempString = tempString.Replace(invalidPathChar, '_');
                                        }
                                        tempString = tempString.Trim();
                                        if (destinationFolderID == null)
                                        {
                                            destExFolder = new Folder(tempString, FolderClass.JournalFolder);
                                            if (parentFolderID != null)
                                                destinationFolderID = m_services.CreateFolder(destExFolder, parentFolderID);
                                            else
                                                destinationFolderID = m_services.CreateFolder(destExFolder, StandardFolder.Journal);
                                        }
                                    }
                                    break;
                                case FolderType.Inbox:
                                case FolderType.Outbox:
                                    {
                                        // Inbox creates a mail-class folder; Outbox creates a
                                        // note-class folder.
                                        if (!(p_objFolder.m_FolderType == FolderType.Outbox))
                                        {
                                            tempString = pathAry[tempInt];
                                            char[] invalidPathChars = Path.GetInvalidPathChars();
                                            foreach (char invalidPathChar in invalidPathChars)
                                            {
                                                tempString = tempString.Replace(invalidPathChar, '_');
                                            }
                                            tempString = tempString.Trim();
                                            if (destinationFolderID == null)
                                            {
                                                destExFolder = new Folder(tempString, FolderClass.MailFolder);

                                                // Only this creation is wrapped. If it fails, the
                                                // error is logged and destinationFolderID stays
                                                // null, so the final GetFolder receives null and the
                                                // outer catch returns null.
                                                try
                                                {
                                                    if (parentFolderID != null)
                                                        destinationFolderID = m_services.CreateFolder(destExFolder, parentFolderID);
                                                    else
                                                        destinationFolderID = m_services.CreateFolder(destExFolder, StandardFolder.MsgFolderRoot);
                                                }
                                                catch (Exception exInbox)
                                                {
                                                    m_objLogFile.LogError("EwsEngine", "getFolder", exInbox.Message);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            tempString = pathAry[tempInt];
                                            char[] invalidPathChars = Path.GetInvalidPathChars();
                                            foreach (char invalidPathChar in invalidPathChars)
                                            {
                                                tempString = tempString.Replace(invalidPathChar, '_');
                                            }
                                            tempString = tempString.Trim();
                                            if (destinationFolderID == null)
                                            {
                                                destExFolder = new Folder(tempString, FolderClass.NoteFolder);
                                                if (parentFolderID != null)
                                                    destinationFolderID = m_services.CreateFolder(destExFolder, parentFolderID);
                                                else
                                                    destinationFolderID = m_services.CreateFolder(destExFolder, StandardFolder.MsgFolderRoot);
                                            }
                                        }
                                    }
                                    break;
                                case FolderType.Task:
                                    {
                                        tempString = pathAry[tempInt];
                                        char[] invalidPathChars = Path.GetInvalidPathChars();
                                        foreach (char invalidPathChar in invalidPathChars)
                                        {
                                            tempString = tempString.Replace(invalidPathChar, '_');
                                        }
                                        tempString = tempString.Trim();
                                        if (destinationFolderID == null)
                                        {
                                            destExFolder = new TasksFolder(tempString);
                                            if (parentFolderID != null)
                                                destinationFolderID = m_services.CreateFolder(destExFolder, parentFolderID);
                                            else
                                                destinationFolderID = m_services.CreateFolder(destExFolder, StandardFolder.Tasks);
                                        }
                                    }
                                    break;
                                case FolderType.Other:
                                    // Other creates a plain mail folder, the same as an
                                    // intermediate segment.
                                    if (destinationFolderID == null)
                                    {
                                        tempString = pathAry[tempInt];
                                        char[] invalidPathChars = Path.GetInvalidPathChars();
                                        foreach (char invalidPathChar in invalidPathChars)
                                        {
                                            tempString = tempString.Replace(invalidPathChar, '_');
                                        }
                                        tempString = tempString.Trim();

                                        destExFolder = new Folder(tempString, FolderClass.MailFolder);
                                        if (parentFolderID != null)
                                            destinationFolderID = m_services.CreateFolder(destExFolder, parentFolderID);
                                        else
                                            destinationFolderID = m_services.CreateFolder(destExFolder, StandardFolder.MsgFolderRoot);
                                    }
                                    break;
                            }
                        }

                        else
                        {
                            // Intermediate segments always become mail-class folders, whatever the
                            // requested type is.
                            if (destinationFolderID == null)
                            {
                                tempString = pathAry[tempInt];
                                char[] invalidPathChars = Path.GetInvalidPathChars();
                                foreach (char invalidPathChar in invalidPathChars)
                                {
                                    tempString = tempString.Replace(invalidPathChar, '_');
                                }
                                tempString = tempString.Trim();
                                destExFolder = new Folder(tempString, FolderClass.MailFolder);

                                if (parentFolderID != null)
                                    destinationFolderID = m_services.CreateFolder(destExFolder, parentFolderID);
                                else
                                    destinationFolderID = m_services.CreateFolder(destExFolder, StandardFolder.MsgFolderRoot);
                            }
                        }
                        // The created folder's id becomes the parent for the next segment, and
                        // after the last segment it is the id that gets fetched.
                        parentFolderID = destinationFolderID;
                    }

                }
                // Fetches the final folder by id. Storing its id in both static fields lets the
                // parameterless getFolder return it later without walking the path again.
                destExFolder = m_services.GetFolder(destinationFolderID, folderPropertyPathCollection);
                m_tempFolderID = destExFolder.FolderId;
                m_DestinationFolderID = m_tempFolderID;
            }
            catch (Exception exGetFolder)
            {
                // Any failure, including folder creation errors, is logged and yields null. The
                // static ids keep whatever an earlier successful call stored.
                m_objLogFile.LogError("EwsEngine", "getFolder", exGetFolder.Message);
                m_objLogFile.LogError("EwsEngine", "getFolder", exGetFolder.StackTrace);
                destExFolder = null;
            }
            return(destExFolder);
        }

        /// <summary>
        /// Re-fetches the folder stored by the last successful getFolder(Folder) and refreshes
        /// m_DestinationFolderID. With nothing stored, or if the fetch fails, it returns the old
        /// m_DestinationFolderID, which is null before any success.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal FolderId getFolder()
        {
            Folder destExFolder = null;
            IList<PropertyPath> folderPropertyPathCollection = new List<PropertyPath>();
            folderPropertyPathCollection.Add(FolderPropertyPath.FolderId);
            try
            {
                if (m_tempFolderID != null)
                {
                    destExFolder = m_services.GetFolder(m_tempFolderID, folderPropertyPathCollection);
                    m_DestinationFolderID = destExFolder.FolderId;
                }
            }
            catch (Exception exGetFolder)
            {
                m_objLogFile.LogError("EwsEngine", "getFolder", exGetFolder.Message);
                m_objLogFile.LogError("EwsEngine", "getFolder", exGetFolder.StackTrace);
            }
            finally
            {
                // Clears only the local reference; the returned id comes from the static field.
                destExFolder = null;
            }
            return (m_DestinationFolderID);
        }

        /// <summary>
        /// Normalizes the path the same way folder names are normalized, then looks it up in
        /// m_objFolderColl; an unknown path returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal FolderId getFolderID(string p_folderPath)
        {
            FolderId objFolderID = null;

            try
            {
                char[] invalidPathChars = Path.GetInvalidPathChars();
                foreach (char invalidPathChar in invalidPathChars)
                {
                    // Backslash is skipped so the path separators stay intact.
                    if (invalidPathChar == '\\')
                        continue;

                    p_folderPath = p_folderPath.Replace(invalidPathChar, '_');
                }
                // Lookup is case-sensitive: "Inbox\A" and "inbox\A" are different keys.
                if (m_objFolderColl.ContainsKey(p_folderPath) == true)
                    objFolderID = m_objFolderColl[p_folderPath];

            }
            catch (Exception exGetFolder)
            {
                m_objLogFile.LogError("EwsEngine", "getFolderID", exGetFolder.Message);
                m_objLogFile.LogError("EwsEngine", "getFolderID", exGetFolder.StackTrace);
            }
            finally
            {

            }
            return (objFolderID);
        }
    }

}
