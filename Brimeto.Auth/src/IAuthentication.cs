using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Brimeto.Auth
{
    /// <summary>
    /// Authentication results
    /// </summary>
    public enum AuthenticationResult
    {
        /// <summary>
        /// Success
        /// </summary>
        SUCCESS,

        /// <summary>
        /// timout log-in session is timed out
        /// </summary>
        TIMEOUT,

        /// <summary>
        /// invalid credential
        /// </summary>
        INVALID_CREDENTIAL,

        /// <summary>
        /// expired credential
        /// </summary>
        EXPIRED_CREDENTIAL,

        /// <summary>
        /// invalid token
        /// </summary>
        INVALID_TOKEN,

        /// <summary>
        /// expired token
        /// </summary>
        EXPIRED_TOKEN,

        /// <summary>
        /// unknown error
        /// </summary>
        UNKNOWN_ERROR
    }

    /// <summary>
    /// Authentication API Routines
    /// </summary>
    /// <remarks>
    /// All implementations must be total and thread safe.
    /// </remarks>
    public interface IAuthentication
    {
        /// <summary>
        /// Event fired when the token has changed.
        /// </summary>
        event EventHandler TokenChanged;

        /// <summary>
        /// Current authentication token
        /// which must be used for requesting authorization.
        /// </summary>
        AuthenticationToken Token { get; }

        /// <summary>
        /// Request authentication from authorized REST servers. A token may be
        /// available for use at the time the response is returned, however, it could also
        /// be the case that indirect authentication is required using the 
        /// BrimetoAuthenticationToken.
        /// </summary>
        /// <returns>
        /// <code>AuthenticationResponse</code> of request authentication
        /// </returns>
        /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
        Task<AuthenticationResponse> RequestTokenAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Refresh the existing token without prompting the user for credentials.
        /// </summary>
        /// <returns><code>AuthenticationResponse</code> of request token refresh</returns>
        /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
        /// <param name="isForced">Decides if the refresh is forced or when the token nears the expiry</param>
        Task<AuthenticationResponse> RefreshTokenAsync(CancellationToken cancellationToken = default, bool isForced = false);

        /// <summary>
        /// Clears the WebView cache in an async manner.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token for the async operation.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task<bool> LogoutAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Clears renewable token from local cache
        /// </summary>
        void ClearCache();

        /// <summary>
        /// Creates an AuthenticationResponse using the supplied tokens
        /// </summary>
        /// <param name="brimetoIdentityToken">A brimeto identity token. Null value will cause a
        /// new ArgumentException to be thrown.</param>
        /// <param name="accessToken">An access token. Null value will cause a new ArgumentException to
        /// be thrown.</param>
        /// <returns>An AuthenticationResponse with the given information.</returns>
        /// <exception cref="ArgumentException">If either of the input parameters is null</exception>        
        AuthenticationResponse CreateAuthenticationTokenFromBrimetoTokens(string brimetoIdentityToken, string accessToken);

    }
}
