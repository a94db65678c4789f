using System.Collections.Generic;

namespace Brimeto.Auth
{
    /// <summary>
    /// This class represents a license request response.
    /// </summary>
    public class LicenseResponse
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseResponse()
        {
        }

        /// <summary>
        /// List of devices currently using this license
        /// NOT PUBLIC API
        /// </summary>
        public List<string>? DevicesInUse { get; set; }

        /// <summary>
        /// List of allowed versions, only used for Tekla license class currently
        /// NOT PUBLIC API
        /// </summary>
        public List<string>? AllowedVersions { get; set; }

        /// <summary>
        /// Feature requested
        /// </summary>
        public string? LicenseFeatureRequested { get; set; }

        /// <summary>
        /// License feature returned by the server in InfoResponse.
        /// </summary>
        public string? LicenseFeatureReturned { get; set; }
         
        /// <summary>
        /// License id as reported by the license server.
        /// </summary>
        public string? LicenseId { get; set; }

        /// <summary>
        /// License model (floating or named user)
        /// </summary>
        public string? LicenseModel { get; set; }

        /// <summary>
        /// License name 
        /// A canonical description of the product and edition
        /// e.g. "Tedds Standard"
        /// </summary>
        public string? LicenseName { get; set; }
        
        /// <summary>
        /// License type - trial, baulky, or paid
        /// </summary>
        public string? LicenseType { get; set; }
        
        /// <summary>
        /// Organization name the license is assigned to.
        /// </summary>
        public string? OrganizationName { get; set; }

        /// <summary>
        /// Organization id the license is assigned to.
        /// </summary>
        public string? OrganizationId { get; set; }

        /// <summary>
        /// License type (individual or commercial)
        /// </summary>
        public string? OrganizationType { get; set; }
        
        /// <summary>
        /// Number of seats this license has.
        /// NOT PUBLIC API
        /// </summary>
        public string? SeatCount { get; set; }

        /// <summary>
        /// Number of seats used by the organization.
        /// NOT PUBLIC API
        /// </summary>
        public string? SeatsInUse { get; set; }

        /// <summary>
        /// Status result (OK/Error Message)
        /// </summary>
        public string? StatusResult { get; set; }

        /// <summary>
        /// Source of license e.g. cloud etc
        /// </summary>
        public string? Source { get; set; }

        /// <summary>
        /// Response text
        /// </summary>
        public string? StatusResponseText { get; set; }
    }
}
