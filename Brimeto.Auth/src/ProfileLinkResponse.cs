using System;

namespace Brimeto.Auth
{
    /// <summary>
    /// This class represents a profile link request response.
    /// </summary>
    public class ProfileLinkResponse
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="result">Profile result. One of <see cref="ProfileResult"/></param>
        /// <param name="uri">Uri containing profile link</param>
        /// <param name="responseText">Response text</param>
        public ProfileLinkResponse(ProfileResult result, Uri uri, string responseText)
        {
            // uri is null when the request failed.
            Result = result;
            ProfileUri = uri;
            ResponseText = responseText;
        }

        /// <summary>
        /// Profile link result 
        /// </summary>
        public ProfileResult Result { get; private set; }

        /// <summary>
        /// Profile link
        /// </summary>
        public Uri ProfileUri { get; private set; }

        /// <summary>
        /// Response text
        /// </summary>
        public string ResponseText { get; private set; }
    }
}
