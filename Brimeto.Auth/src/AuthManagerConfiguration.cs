using Microsoft.Win32;

namespace Brimeto.Auth
{
    /// <summary>
    /// Where the sign-in keeps its renewable token and where the sign-in page returns to.
    /// </summary>
    public class AuthManagerConfiguration
    {
        public AuthManagerConfiguration(string cachePath, RegistryKey registryKey, string settingsPath, string redirectUri)
        {
            CachePath = cachePath;
            RedirectUri = redirectUri;
        }

        public string CachePath { get; private set; }

        public string RedirectUri { get; private set; }
    }
}
