using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Brimeto.Auth
{
    /// <summary>
    /// Authorization API routines. Do not call the methods on <see cref="IAuthorization"/>
    /// when Dispose has been called.
    /// </summary>
    /// <remarks>
    /// All implmentations must be total and thread safe.
    /// </remarks>
    public interface IAuthorization
    {
        /// <summary>
        /// Sends an authorization request to the server.
        /// </summary>
        /// <param name="authenticationToken">Authentication token being
        /// used to request authorization.</param>
        /// <param name="duration">[Optional] Duration of the authorization
        /// token.</param>
        /// <param name="action">Action being authorized.</param>
        /// <param name="licenseIdentifier">[Optional] license identifier</param>
        /// <param name="licenseSource">[Optional] license source</param>
        /// <param name="consumptionMode">[Optional] consumption mode <see cref="ConsumptionMode"/></param>
        /// <param name="cancellationToken">
        /// The cancellation token to cancel operation.
        /// </param>
        /// <returns>An <code>AuthorizationResponse</code> instance representing
        /// the response from the server.</returns>
        Task<AuthorizationResponse> RequestAuthorizationAsync(AuthenticationToken authenticationToken, TimeSpan? duration, string action, string? licenseIdentifier = null, string? licenseSource = null, ConsumptionMode? consumptionMode = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Renews an existing authorization token.
        /// </summary>
        /// <param name="authorizationToken">Authorization token being
        /// used to renew the authorization.</param>
        /// <param name="duration">[Optional] Duration of the authorization
        /// token.</param>
        /// <param name="authenticationToken">Authentication token being
        /// used to request authorization.</param>
        /// <param name="consumptionMode">[Optional] consumption mode <see cref="ConsumptionMode"/></param>
        /// <param name="cancellationToken">
        /// The cancellation token to cancel operation.
        /// </param>
        /// <returns>An <code>AuthorizationResponse</code> instance representing
        /// the response from the server.</returns>
        Task<AuthorizationResponse> RenewAuthorizationAsync(AuthorizationToken authorizationToken, TimeSpan? duration,
            AuthenticationToken authenticationToken, ConsumptionMode? consumptionMode = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Requests authorization actions availability.
        /// </summary>
        /// <param name="authenticationToken">Authentication token being
        /// used for availability request.</param>
        /// <param name="cancellationToken">
        /// The cancellation token to cancel operation.
        /// </param>
        /// <param name="actions">A list of action to query the
        /// availability about.</param>
        /// <returns>
        /// A <code>List</code> of <code>AuthorizationAvailabilityResponse</code>
        /// instances representing the responses from the server.
        /// </returns>
        Task<IReadOnlyList<AuthorizationAvailabilityResponse>> IsAuthorizationAvailableAsync(AuthenticationToken authenticationToken,  CancellationToken cancellationToken=default, params string[] actions);

        /// <summary>
        /// Requests authorization of licenses.
        /// </summary>
        /// <param name="authenticationToken">Authentication token being
        /// used to request authorization.</param>
        /// <param name="cancellationToken">
        /// The cancellation token to cancel operation.
        /// </param>
        /// <param name="features">[Optional] A list of products to query the
        /// license status about.</param>
        /// <returns>
        /// A <code>List</code> of <code>LicenseResponse</code>
        /// instances representing the responses from the server.
        /// </returns>
        Task<IReadOnlyList<LicenseResponse>> GetLicensesAvailableAsync(AuthenticationToken authenticationToken, IList<string>? features, CancellationToken cancellationToken = default);

        /// <summary>
        /// Releases the authorization. Return false if the credential has been disposed, or
        /// is not a valid credential.
        /// </summary>
        /// <param name="authenticationToken">Authentication token being used to request authorization.
        /// Cannot be null.</param>
        /// <param name="authorizationToken">Authorization token being used to request authorization.
        /// Cannot be null.</param>
        /// <param name="action">Action being authorized. Cannot be null.</param>
        /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
        /// <returns>true/false on success/failure (optional).</returns>
        /// <exception cref="ArgumentNullException">If authenticationToken, action or authorizationToken are null</exception>
        Task<bool> ReleaseAuthorizationAsync(AuthenticationToken authenticationToken, AuthorizationToken authorizationToken, string action, CancellationToken cancellationToken = default);

        /// <summary>
        /// Release all cloud leases from the cloudlmgtd cache. This entry point is intended
        /// for the case where a product crashes and needs a way to release cloud leases that it
        /// has taken.
        /// </summary>
        /// <param name="authenticationToken">Authentication token being
        /// used to request authorization.</param>
        /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
        /// <returns>true/false on success/failure (optional).</returns>
        Task<bool> ReleaseAllLeasesAsync(AuthenticationToken authenticationToken, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the current clock skew between the client machine and the current licensing server.
        /// </summary>
        /// <returns>The current clock skew.</returns>
        TimeSpan GetCurrentClockSkew();
    }
}
