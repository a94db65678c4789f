using System;
using System.Threading;
using System.Threading.Tasks;

namespace Brimeto.Auth
{
    /// <summary>
    /// Profile API routines.
    /// </summary>
    /// <remarks>
    /// All implementations must be total and thread safe.
    /// </remarks>
    public interface IProfile
    {
        /// <summary>
        /// Get requested user profile.
        /// </summary>
        /// <param name="authenticationToken">Authentication token being
        /// used to request profile.</param>
        /// <param name="cancellationToken">
        /// The cancellation token to cancel operation.
        /// </param>
        /// <returns>A <code>ProfileResponse</code> instance containing the result and the
        /// requested profile properties</returns>
        Task<ProfileResponse> GetProfileAsync(AuthenticationToken authenticationToken, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets user profile link.
        /// </summary>
        /// <param name="authenticationToken">Authentication token being
        /// used to request profile.</param>
        /// <param name="cancellationToken">
        /// The cancellation token to cancel operation.
        /// </param>
        /// <returns>A <code>ProfileLinkResponse</code> instance containing the result and Uri of the
        /// profile link</returns>
        Task<ProfileLinkResponse> GetProfileLinkAsync(AuthenticationToken authenticationToken, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets user profile token.
        /// </summary>
        /// <param name="authenticationToken">Authentication token being
        /// used to request profile.</param>
        /// <param name="cancellationToken">
        /// The cancellation token to cancel operation.
        /// </param>
        /// <returns>A <code>ProfileResponse</code> instance containing the result and the
        /// requested profile properties</returns>
        Task<ProfileResponse> GetProfileTokenAsync(AuthenticationToken authenticationToken, CancellationToken cancellationToken = default);
    }
}
