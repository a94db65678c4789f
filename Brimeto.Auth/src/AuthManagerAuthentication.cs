/*
 * Signs in through the account client, refreshes from the cached token file, and clears that file
 * on logout. Sign-in and refresh both pass the received pair through
 * CreateAuthenticationTokenFromBrimetoTokens and then SetToken. SetToken writes the cache file,
 * stores Token and raises TokenChanged, in that order, and ClearCache undoes all three. The catch
 * blocks take only TeklaAccountClientException and hand its ErrorCode to GetResult.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Tekla.Account.Client;

namespace Brimeto.Auth
{
    /// <summary>
    /// Implements IAuthentication with the account client of the given AuthManager. The renewable
    /// tokens are kept in the configuration's cache file (identity token and access token, one per
    /// line); failures come back as an AuthenticationResponse, never as an exception.
    /// </summary>
    sealed class AuthManagerAuthentication : IAuthentication
    {
        /// <summary>
        /// Owner that supplies the account client and the configuration; the cache path is read
        /// from it anew on each call, not stored here.
        /// </summary>
        readonly AuthManager authManager;

        public AuthManagerAuthentication(AuthManager authManager)
        {
            this.authManager = authManager;
        }

        public event EventHandler TokenChanged;

        /// <summary>
        /// Null until a sign-in or refresh succeeds, and null again after ClearCache; it is not
        /// loaded from the cache file when the object is built.
        /// </summary>
        public AuthenticationToken Token { get; private set; }

        public async Task<AuthenticationResponse> RequestTokenAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                var tokens = await authManager.AccountClient.SignInAsync(cancellationToken).ConfigureAwait(false);
                // SetToken runs only when both tokens are present; a null one makes
                // CreateAuthenticationTokenFromBrimetoTokens throw ArgumentException, which the
                // catch below does not take.
                return SetToken(CreateAuthenticationTokenFromBrimetoTokens(tokens.IdentityToken, tokens.AccessToken));
            }
            catch (TeklaAccountClientException e)
            {
                Trace.TraceError("An error occurred while signing in: " + e.ErrorCode + " - " + e.Message);
                // On failure, Token, the cache file and TokenChanged are left untouched, and the
                // response carries no token.
                return new AuthenticationResponse(GetResult(e.ErrorCode), null, e.Message);
            }
        }

        public async Task<AuthenticationResponse> RefreshTokenAsync(CancellationToken cancellationToken = default, bool isForced = false)
        {
            var cachePath = authManager.Configuration.CachePath;
            // A missing file means nobody is signed in, so no call to the account client is made.
            if (!File.Exists(cachePath))
            {
                return new AuthenticationResponse(AuthenticationResult.INVALID_CREDENTIAL, null, "No user is signed in.");
            }

            var cached = File.ReadAllLines(cachePath);
            // An empty or one-line file counts as a corrupt cache: the result is INVALID_TOKEN
            // rather than INVALID_CREDENTIAL, and the file is left in place.
            if (cached.Length < 2)
            {
                return new AuthenticationResponse(AuthenticationResult.INVALID_TOKEN, null, "The cached token is not valid.");
            }

            try
            {
                // Only the second line goes to the client, which is the line SetToken writes from
                // the access token; the first line is never read.
                var tokens = await authManager.AccountClient.RefreshAsync(cached[1], cancellationToken).ConfigureAwait(false);
                return SetToken(CreateAuthenticationTokenFromBrimetoTokens(tokens.IdentityToken, tokens.AccessToken));
            }
            catch (TeklaAccountClientException e)
            {
                Trace.TraceError("An error occurred while refreshing the token: " + e.ErrorCode + " - " + e.Message);
                return new AuthenticationResponse(GetResult(e.ErrorCode), null, e.Message);
            }
        }

        public Task<bool> LogoutAsync(CancellationToken cancellationToken = default)
        {
            // Logout is local only: the account client is not called, the cancellation token is
            // not checked, and the result is always true.
            ClearCache();
            return Task.FromResult(true);
        }

        public void ClearCache()
        {
            // The check lets ClearCache run when nothing is cached; the token is still reset and
            // TokenChanged still raised.
            if (File.Exists(authManager.Configuration.CachePath))
            {
                File.Delete(authManager.Configuration.CachePath);
            }

            Token = null;
            TokenChanged?.Invoke(this, EventArgs.Empty);
        }

        public AuthenticationResponse CreateAuthenticationTokenFromBrimetoTokens(string brimetoIdentityToken, string accessToken)
        {
            // Only null is refused; empty strings pass and are written to the cache as empty
            // lines.
            if (brimetoIdentityToken == null || accessToken == null)
            {
                throw new ArgumentException("Both the identity token and the access token are needed.");
            }

            return new AuthenticationResponse(AuthenticationResult.SUCCESS, new AuthManagerAuthenticationToken(brimetoIdentityToken, accessToken), "success");
        }

        /// <summary>
        /// A token of another implementation carries no Brimeto tokens; it gives null.
        /// </summary>
        internal static AuthManagerAuthenticationToken ConvertAuthenticationTokenFromBaseType(AuthenticationToken token)
        {
            return token as AuthManagerAuthenticationToken;
        }

        private AuthenticationResponse SetToken(AuthenticationResponse response)
        {
            // The cast holds because every response handed to SetToken comes from
            // CreateAuthenticationTokenFromBrimetoTokens.
            var token = (AuthManagerAuthenticationToken)response.Token;
            // The pattern skips both a null directory (a root path) and an empty one (a bare file
            // name, which is then written relative to the current directory).
            if (Path.GetDirectoryName(authManager.Configuration.CachePath) is { Length: > 0 } folder) Directory.CreateDirectory(folder);
            // The file is overwritten with the identity token first, so the second line is the one
            // RefreshTokenAsync reads back.
            File.WriteAllLines(authManager.Configuration.CachePath, new[] { token.BrimetoIdentityToken, token.BrimetoAccessToken });
            // The file is written before Token is set and the event raised, so a handler that
            // reads the cache sees the new pair; a write error throws before either of them
            // changes.
            Token = token;
            TokenChanged?.Invoke(this, EventArgs.Empty);
            return response;
        }

        /// <summary>AccessDenied means an invalid token (as for the profile); other codes are unknown errors.</summary>
        private static AuthenticationResult GetResult(string errorCode)
        {
            // The match is exact and case-sensitive; a null code or any other code gives
            // UNKNOWN_ERROR.
            return errorCode == "AccessDenied" ? AuthenticationResult.INVALID_TOKEN : AuthenticationResult.UNKNOWN_ERROR;
        }
    }

    /// <summary>
    /// Holds the pair in the same order that SetToken writes it to the cache file.
    /// </summary>
    sealed class AuthManagerAuthenticationToken : AuthenticationToken
    {
        public AuthManagerAuthenticationToken(string brimetoIdentityToken, string brimetoAccessToken)
        {
            BrimetoIdentityToken = brimetoIdentityToken;
            BrimetoAccessToken = brimetoAccessToken;
        }

        public string BrimetoIdentityToken { get; private set; }

        public string BrimetoAccessToken { get; private set; }
    }
}
