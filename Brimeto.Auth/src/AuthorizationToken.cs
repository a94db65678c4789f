using System;
using System.Net.Http;

namespace Brimeto.Auth
{
    /// <summary>
    /// Represents a client-side authorization token. Do not use this object
    /// after disposal since that implies the authorization token is no longer valid.
    /// </summary>
    public abstract class AuthorizationToken : IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="expires">expiry time</param>
        /// <param name="renewableUntil">renewable until time</param>
        /// <param name="action">action</param>
        /// <param name="entitlementExpiryDate">entitlement expiry date</param>
        /// <param name="licenseItemIdentifier">license item identifier</param>
        /// <param name="organisationIdentifier">organisation identifier</param>
        /// <param name="organisationName">organisation name</param>
        /// <param name="issuedAtTime">issued at time</param>
        /// <param name="leaseIdentifier">lease identifier</param>
        /// <param name="licenseIdentifier">license identifier</param>
        /// <param name="licenseSource">license source</param>
        /// <param name="licenseType">license type i.e Standard, Student etc</param>
        /// <param name="licenseModel">license model <see cref="LicenseModel"/></param>
        /// <param name="consumptionMode">consumption mode <see cref="ConsumptionMode"/></param>
        protected AuthorizationToken(DateTime? expires, DateTime? renewableUntil, string action, DateTime? entitlementExpiryDate, string licenseItemIdentifier, string organisationIdentifier, string organisationName, DateTime? issuedAtTime, string leaseIdentifier, string licenseIdentifier, string licenseSource, string licenseType, LicenseModel licenseModel, ConsumptionMode? consumptionMode)
        {
            // All values are stored without checks. Every date is nullable, and a null Expires
            // means the token never expires.
            Expires = expires;
            RenewableUntil = renewableUntil;
            Action = action;
            EntitlementExpiryDate = entitlementExpiryDate;
            LicenseItemIdentifier = licenseItemIdentifier;
            OrganisationIdentifier = organisationIdentifier;
            OrganisationName = organisationName;
            IssuedAtTime = issuedAtTime;
            LeaseIdentifier = leaseIdentifier;
            LicenseIdentifier = licenseIdentifier;
            LicenseSource = licenseSource;
            LicenseType = licenseType;
            LicenseModel = licenseModel;
            ConsumptionMode = consumptionMode;
        }

        #region Public fields
        
        /// <summary>
        /// The UTC date of the token expiry.
        /// </summary>
        public DateTime? Expires { get; private set; }

        /// <summary>
        /// Token can be renewed until this UTC date.
        /// </summary>
        public DateTime? RenewableUntil { get; private set; }

        /// <summary>
        /// Action authorized
        /// </summary>
        public string Action { get; private set; }

        /// <summary>
        /// The UTC date of the entitlement expiry.
        /// </summary>
        public DateTime? EntitlementExpiryDate { get; private set; }

        /// <summary>
        /// License item identifier (if used to aquire token)
        /// </summary>
        public string LicenseItemIdentifier { get; private set; }

        /// <summary>
        /// Organisation identifier
        /// </summary>
        public string OrganisationIdentifier { get; private set; }

        /// <summary>
        /// Organisation name
        /// </summary>
        public string OrganisationName { get; private set; }

        /// <summary>
        /// Token issue date and time
        /// </summary>
        public DateTime? IssuedAtTime { get; private set; }

        /// <summary>
        /// Lease identifier
        /// </summary>
        public string LeaseIdentifier { get; private set; }

        /// <summary>
        /// License identifier (if used to aquire token)
        /// </summary>
        public string LicenseIdentifier { get; private set; }

        /// <summary>
        /// License source used to acquire token
        /// </summary>
        public string LicenseSource { get; private set; }

        /// <summary>
        /// License type i.e Standard, Student etc
        /// </summary>
        public string LicenseType { get; private set; }

        /// <summary>
        /// License model
        /// </summary>
        public LicenseModel LicenseModel { get; private set; }

        /// <summary>
        /// Consumption model
        /// </summary>
        public ConsumptionMode? ConsumptionMode { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Determines if the token is still valid for the given duration.
        /// </summary>
        /// <param name="duration">proposed validity interval.</param>
        /// <returns>true if still valid for the duration, false otherwise.</returns>
        public virtual bool IsValidFor(TimeSpan duration)
        {
            // A missing expiry is treated as valid for any duration.
            if (Expires.HasValue)
            {
                // The expiry is compared against UtcNow, so Expires must be in UTC. For example,
                // with 10 minutes left, a duration of 10 minutes returns false because the
                // comparison is strict.
                return DateTime.UtcNow + duration < Expires;
            }

            return true;
        }

        #endregion

        #region IDisposable support

        /// <inheritdoc/>
        /// <remarks>Once disposed the token must not be used further.</remarks>
        public virtual void Dispose()
        {
        }

        /// <inheritdoc/>
        public abstract override string ToString();
        #endregion
    }
}
