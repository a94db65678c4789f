using System.Collections.Generic;
using System.Text.Json;
using Tekla.Account.Client;

namespace Brimeto.Auth
{
    /// <summary>
    /// Entry point of the sign-in: authentication and profile on top of one account client.
    /// </summary>
    public sealed class AuthManager
    {
        public AuthManager(AuthManagerConfiguration configuration)
        {
            Configuration = configuration;
            AccountClient = new TeklaAccountClient(configuration.RedirectUri);
            Authentication = new AuthManagerAuthentication(this);
            Profile = new AuthManagerProfile(this);
        }

        public AuthManagerConfiguration Configuration { get; private set; }

        public IAuthentication Authentication { get; private set; }

        public IProfile Profile { get; private set; }

        internal TeklaAccountClient AccountClient { get; private set; }

        /// <summary>
        /// The claim's value as text; empty when the claim is missing or null.
        /// </summary>
        internal static string GetValue(Dictionary<string, JsonElement> claims, string key)
        {
            if (claims == null || !claims.TryGetValue(key, out var value) || value.ValueKind == JsonValueKind.Null)
            {
                return string.Empty;
            }

            return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
        }
    }
}
