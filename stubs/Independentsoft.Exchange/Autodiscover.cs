// Stand-in for the Independentsoft.Exchange EWS client library (its Autodiscover part) together with the
// Exchange / Office 365 server it talks to: no network, everything happens in-process on disk under the
// folder named by the environment variable EWS_STORE (see MailboxStore.cs). The answer comes from
// accounts.txt: a known user gets ExternalEwsUrl (the store folder as a file: URL); a wrong
// credential throws the 401 ServiceRequestException.

using System;
using System.Collections.Generic;
using System.Net;

namespace Independentsoft.Exchange.Autodiscover
{
    public enum UserSettingName { ExternalEwsUrl }

    public class AutodiscoverService
    {
        private readonly NetworkCredential m_credential;

        public AutodiscoverService(string url, NetworkCredential credential)
        {
            Url = url;
            m_credential = credential;
        }

        public string Url { get; private set; }

        /// <summary>One UserResponse for the user; its settings are empty when the user has no account.</summary>
        public GetUserSettingsResponse GetUserSettings(string user, IList<UserSettingName> settingNames)
        {
            string root = Accounts.StoreRoot();
            List<Account> accounts = Accounts.Read(root);
            Accounts.LogOn(accounts, m_credential);
            Account account = Accounts.Find(accounts, user);

            UserResponse userResponse = new UserResponse();
            if (account != null && settingNames != null)
            {
                foreach (UserSettingName name in settingNames)
                    if (name == UserSettingName.ExternalEwsUrl)
                        userResponse.UserSettings.Add(new UserSetting(name, new Uri(root).AbsoluteUri));
            }
            GetUserSettingsResponse response = new GetUserSettingsResponse();
            response.UserResponses.Add(userResponse);
            return response;
        }
    }

    public class GetUserSettingsResponse
    {
        public IList<UserResponse> UserResponses { get; private set; } = new List<UserResponse>();
    }

    public class UserResponse
    {
        public UserSettingCollection UserSettings { get; private set; } = new UserSettingCollection();
    }

    public class UserSetting
    {
        public UserSetting(UserSettingName name, object value) { Name = name; Value = value; }
        public UserSettingName Name { get; private set; }
        public object Value { get; private set; }
    }

    public class UserSettingCollection
    {
        private readonly List<UserSetting> m_settings = new List<UserSetting>();

        /// <summary>The setting of that name, or null when the answer holds none.</summary>
        public UserSetting this[UserSettingName name]
        {
            get
            {
                foreach (UserSetting setting in m_settings)
                    if (setting.Name == name) return setting;
                return null;
            }
        }

        public int Count { get { return m_settings.Count; } }

        internal void Add(UserSetting setting) { m_settings.Add(setting); }
    }
}
