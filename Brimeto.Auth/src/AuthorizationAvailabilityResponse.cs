namespace Brimeto.Auth
{
    /// <summary>
    /// This class represents an Authorization availability response from an
    /// <see cref="IAuthorization.IsAuthorizationAvailableAsync"/> call.
    /// </summary>
    public class AuthorizationAvailabilityResponse
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="action">action</param>
        /// <param name="result">result of authorizing the action</param>
        /// <param name="responseText">Response text from authorization service</param>
        public AuthorizationAvailabilityResponse(string action, string result, string responseText)
        {
            // The values are stored as given; nothing here checks them for null.
            Action = action;
            Result = result;
            ResponseText = responseText;
        }

        /// <summary>
        /// Action to perform
        /// </summary>
        public string Action { get; private set; }

        /// <summary>
        /// Result of calling IsAuthorizationAvailable API
        /// One of the values in <see cref="AuthManagerAvailabilityResult"/>
        /// </summary>
        public string Result { get; private set; }

        /// <summary>
        /// Service response text
        /// </summary>
        public string ResponseText { get; private set; }
    }
}
