// The tests point the licensing settings at the licence server stand-in.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("TimberFrame.Tests")]

namespace TimberFrame.Properties
{
    /// <summary>
    /// The licensing web service: its address and the credentials of the API user.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single instance so that reads and writes through Default are
        /// serialized across threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Every caller shares this one instance, so a value set through Default is seen by all
        /// readers in the process.
        /// </summary>
        public static Settings Default => defaultInstance;

        /// <summary>
        /// The setting is user-scoped, so each user can change and save the value; the default
        /// attribute applies until a stored value exists.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://api.licensing.example/api/")]
        public string LicenceApiUrl
        {
            // The indexer key must match the property name exactly, or the lookup throws.
            get => ((string)(this["LicenceApiUrl"]));
            set => this["LicenceApiUrl"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("api-user")]
        public string ApiUsername
        {
            get => ((string)(this["ApiUsername"]));
            set => this["ApiUsername"] = value;
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<API_PASSWORD>")]
        public string ApiPassword
        {
            get => ((string)(this["ApiPassword"]));
            set => this["ApiPassword"] = value;
        }
    }
}
