// Stand-in for Tekla.Account.Client (the sign-in service of the Tekla Structures host): see README.
// Nobody is ever signed in here: every call is refused, as the service refuses a request without
// a signed-in user.
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.IdentityModel.JsonWebTokens;

namespace Tekla.Account.Client
{
    public class TeklaAccountClientException : Exception
    {
        public TeklaAccountClientException(string errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }

    /// <summary>The tokens of a signed-in user.</summary>
    public class AccountTokens
    {
        public string IdentityToken { get; set; }

        public string AccessToken { get; set; }
    }

    public class TeklaAccountClient
    {
        public TeklaAccountClient(string redirectUri)
        {
        }

        public Task<AccountTokens> SignInAsync(CancellationToken cancellationToken) =>
            Refuse<AccountTokens>("NotSignedIn", "The sign-in page cannot be shown here.");

        public Task<AccountTokens> RefreshAsync(string refreshToken, CancellationToken cancellationToken) =>
            Refuse<AccountTokens>("AccessDenied", "No user is signed in.");

        public Task<JsonWebToken> GetProfileAsync(string accessToken, CancellationToken cancellationToken) =>
            Refuse<JsonWebToken>("AccessDenied", "No user is signed in.");

        public Task<Uri> GetProfileLinkAsync(string accessToken, CancellationToken cancellationToken) =>
            Refuse<Uri>("AccessDenied", "No user is signed in.");

        private static Task<T> Refuse<T>(string errorCode, string message)
        {
            var refused = new TaskCompletionSource<T>();
            refused.SetException(new TeklaAccountClientException(errorCode, message));
            return refused.Task;
        }
    }
}
