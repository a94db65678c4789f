using System.Collections.Generic;

namespace Brimeto.Auth
{
    /// <summary>
    /// This class represents a profile token request and profile request response.
    /// </summary>
    public class ProfileResponse
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="result">Profile request result. One of <see cref="ProfileResult"/></param>
        /// <param name="fields">A <see cref="IReadOnlyDictionary{TKey, TValue}"/> instance representing requested profile fields.
        /// The dictionary key is the profile field type and the dictionary value is the profile field value</param>
        /// <param name="responseText">Response text of the request</param>
        public ProfileResponse(ProfileResult result, IReadOnlyDictionary<string, string> fields,string responseText)
        {
            // The dictionary is stored by reference. GetProfileTokenAsync fills it with
            // ProfileToken, ExpirationTime and ProfileId in addition to the profile fields. On
            // errors it is empty rather than null.
            Result = result;
            Fields = fields;
            ResponseText = responseText;
        }

        /// <summary>
        /// Profile request result
        /// </summary>
        public ProfileResult Result { get; private set; }

        /// <summary>
        /// Profile requested
        /// </summary>
        public IReadOnlyDictionary<string, string> Fields { get; private set; }

        /// <summary>
        /// Response text
        /// </summary>
        public string ResponseText { get; private set; }
    }
}
