/*
 * Wraps the account client's profile calls behind IProfile and turns every outcome, including
 * exceptions, into a ProfileResponse or ProfileLinkResponse. Each public method first converts the
 * base authentication token and then calls the account client with its access token. Account
 * client exceptions pass their error code on, so specific failures can be mapped to a
 * ProfileResult. Other exceptions are classified from their message alone. GetProfileAsync and
 * GetProfileTokenAsync share GetProfileProperties to read the profile JWT, and both send results
 * through GenerateResponseForProfileRequest and GetProfileResultFromResponseText.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.IdentityModel.JsonWebTokens;
using Tekla.Account.Client;
using System.Text.Json;

namespace Brimeto.Auth
{
    sealed class AuthManagerProfile : IProfile
    {
        /// <summary>
        /// Used as the response text on success. The classification methods test response text for
        /// it as a case-sensitive substring, so any text containing it counts as success.
        /// </summary>
        const string ProfileSuccess = "success";
        readonly AuthManager authManager;

        public AuthManagerProfile(AuthManager authManagerBase)
        {
            this.authManager = authManagerBase;
        }

        public async Task<ProfileResponse> GetProfileAsync(AuthenticationToken authenticationToken, CancellationToken cancellationToken = default)
        {
            var authManagerAuthToken = AuthManagerAuthentication.ConvertAuthenticationTokenFromBaseType(authenticationToken);
            Dictionary<string, string> fields = new Dictionary<string, string>();
            try
            {
                // If this call or the parsing throws, fields is still the empty dictionary created
                // above, so the error response carries no fields.
                var profileToken = await authManager.AccountClient.GetProfileAsync(authManagerAuthToken.BrimetoAccessToken, default).ConfigureAwait(false);

                // Passing false leaves out the encoded token, the expiry and the profile id.
                fields = GetProfileProperties(profileToken, false);
            }
            catch (TeklaAccountClientException acx)
            {
                Trace.TraceError("An error occurred while getting profile: " + acx.ErrorCode + " - " + acx.Message);
                // The error code is passed so that AccessDenied and ClockSkewTooGreat map to their
                // own ProfileResult values instead of UNKNOWN_ERROR.
                return GenerateResponseForProfileRequest(fields, acx.Message, acx.ErrorCode);
            }
            catch (Exception e)
            {
                Trace.TraceError("An error occurred while getting profile: " + e.Message);
                // No error code is available here, so the result is UNKNOWN_ERROR unless the
                // message happens to contain "success".
                return GenerateResponseForProfileRequest(fields, e.Message);
            }

            return GenerateResponseForProfileRequest(fields, ProfileSuccess);
        }

        public async Task<ProfileLinkResponse> GetProfileLinkAsync(AuthenticationToken authenticationToken, CancellationToken cancellationToken = default)
        {
            var authManagerAuthToken = AuthManagerAuthentication.ConvertAuthenticationTokenFromBaseType(authenticationToken);

            // Stays null on every failure path, so error responses carry a null ProfileUri.
            Uri profileUri = null;

            try
            {
                profileUri = await authManager.AccountClient.GetProfileLinkAsync(authManagerAuthToken.BrimetoAccessToken, cancellationToken).ConfigureAwait(false);
            }
            catch (TeklaAccountClientException tacx)
            {
                Trace.TraceError("An error occurred while getting profile: " + tacx.ErrorCode + " - " + tacx.Message);
                return new ProfileLinkResponse(GetProfileResultFromResponseText(tacx.Message, tacx.ErrorCode), profileUri, tacx.Message);
            }
            catch (Exception e)
            {
                Trace.TraceError("An error occurred while getting profile link: " + e.Message);
                return new ProfileLinkResponse(GetProfileResultFromResponseText(e.Message), profileUri, e.Message);
            }

            // Success is built directly here and does not go through the classification helper.
            return new ProfileLinkResponse(ProfileResult.SUCCESS, profileUri, ProfileSuccess);
        }

        public async Task<ProfileResponse> GetProfileTokenAsync(AuthenticationToken authenticationToken, CancellationToken cancellationToken = default)
        {
            var authManagerAuthToken = AuthManagerAuthentication.ConvertAuthenticationTokenFromBaseType(authenticationToken);
            Dictionary<string, string> fields = new Dictionary<string, string>();
            try
            {
                var profileToken = await authManager.AccountClient.GetProfileAsync(authManagerAuthToken.BrimetoAccessToken, default).ConfigureAwait(false);
                // Passing true also adds ProfileToken, ExpirationTime and ProfileId to the
                // identity and organization fields.
                fields = GetProfileProperties(profileToken, true);
            }
            catch (TeklaAccountClientException acx)
            {
                Trace.TraceError("An error occurred while getting profile: " + acx.ErrorCode + " - " + acx.Message);
                return GenerateResponseForProfileRequest(fields, acx.Message, acx.ErrorCode);
            }
            catch (Exception e)
            {
                Trace.TraceError("An error occurred while getting profile token: " + e.Message);
                return GenerateResponseForProfileRequest(fields, e.Message);
            }

            return GenerateResponseForProfileRequest(fields, ProfileSuccess);
        }

        /// <summary>
        /// Builds the field map from the profile JWT. Single throws unless exactly one "result"
        /// claim exists, and the dictionary indexers throw if "identity" or "profile" is absent;
        /// callers catch these as general exceptions.
        /// </summary>
        private static Dictionary<string, string> GetProfileProperties(JsonWebToken profileToken, bool includeTokenAndProfileId)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();

            if (includeTokenAndProfileId)
            {
                fields["ProfileToken"] = profileToken.EncodedToken;
                profileToken.TryGetClaim("exp", out Claim expPayloadClaim);
                // Stores the "exp" claim's string value as it appears in the token, without
                // converting it to a date.
                fields["ExpirationTime"] = expPayloadClaim.Value;
            }

            // Expects the claim value to be a JSON object whose members are themselves objects,
            // for example {"identity":{...},"profile":{...}}.
            Dictionary<string, Dictionary<string, JsonElement>> json = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonElement>>>(profileToken.Claims.Single(c => c.Type == "result").Value);

            // Deserialize returns null for a JSON literal null, in which case only the token
            // fields (if requested) are returned.
            if (json is object)
            {
                Dictionary<string, JsonElement> identityClaim = json["identity"];
                Dictionary<string, JsonElement> profileClaim = json["profile"];

                if (includeTokenAndProfileId)
                {
                    fields["ProfileId"] = AuthManager.GetValue(profileClaim, "Profile_id");
                }

                // Joins the two names with one space, so "Ann" and "Lee" give "Ann Lee". Unlike
                // the organization fields below, these identity keys are always present in the
                // map.
                fields["DisplayName"] = AuthManager.GetValue(identityClaim, "given_name") + " " + AuthManager.GetValue(identityClaim, "family_name");
                fields["EmailAddress"] = AuthManager.GetValue(identityClaim, "email");
                fields["FirstName"] = AuthManager.GetValue(identityClaim, "given_name");
                fields["LastName"] = AuthManager.GetValue(identityClaim, "family_name");
                fields["UserId"] = AuthManager.GetValue(identityClaim, "sub");

                // These keys are added only when their value is non-empty, so callers must check
                // for their presence.
                GetProfileFieldIfExists(fields, "Organization", profileClaim, "Organization_name");
                GetProfileFieldIfExists(fields, "OrganizationId", profileClaim, "Organization_id");
                GetProfileFieldIfExists(fields, "ResellerId", profileClaim, "Organization_resellerId");
                GetProfileFieldIfExists(fields, "ResellerEmailAddress", profileClaim, "Organization_resellerEmail");
            }

            return fields;
        }

        private static void GetProfileFieldIfExists(Dictionary<string, string> fields, string fieldsKey, Dictionary<string, JsonElement> profile, string profileKey)
        {
            var value = AuthManager.GetValue(profile, profileKey);
            if (!string.IsNullOrEmpty(value))
            {
                fields[fieldsKey] = value;
            }
        }

        /// <summary>
        /// Returns SUCCESS without further checks only when fields is non-empty and the text
        /// contains "success". Otherwise it classifies the text and code, so a "success" text with
        /// empty fields still yields SUCCESS but with an empty map.
        /// </summary>
        private static ProfileResponse GenerateResponseForProfileRequest(Dictionary<string, string> fields, string profileResponseText, string? errorcode = null)
        {
            ProfileResult result = ProfileResult.SUCCESS;

            // Handle the scenario where the profile response text returned in a 200 OK response text contains
            // text others than 'success'.
            if (fields == null
                || fields.Count == 0
                || !profileResponseText.Contains(ProfileSuccess))
            {
                // <summary>
                // If the error code is <code>AccessDenied</code>, it suggests that the request has an invalid token.
                // If the error code is <code>ClockSkewTooGreat</code>, it suggests that the request has too much
                // clock skew between the client and the server.
                // The remaining error codes are considered an <code>UNKNOWN_ERROR</code>.
                // </summary>
                result = GetProfileResultFromResponseText(profileResponseText, errorcode);
            }

            return new ProfileResponse(result, fields, profileResponseText);
        }

        /// <summary>
        /// Checks run in order: the "success" substring first, then exact error-code matches, then
        /// a fallback. For example, code "AccessDenied" with message "denied" gives
        /// INVALID_ACCESS_TOKEN, while a null or unrecognised code gives UNKNOWN_ERROR.
        /// </summary>
        private static ProfileResult GetProfileResultFromResponseText(string profileResponseText, string? errorcode = null)
        {
            if (profileResponseText.Contains(ProfileSuccess))
            {
                return ProfileResult.SUCCESS;
            }

            if (!string.IsNullOrEmpty(errorcode))
            {
                if (errorcode == "AccessDenied")
                {
                    return ProfileResult.INVALID_ACCESS_TOKEN;
                }
                else if (errorcode == "ClockSkewTooGreat")
                {
                    return ProfileResult.CLOCK_SKEW_ERROR;
                }
            }

            return ProfileResult.UNKNOWN_ERROR;
        }
    }
}
