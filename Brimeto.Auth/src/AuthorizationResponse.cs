namespace Brimeto.Auth
{
    /// <summary>
    /// This class represents an authorization request response.
    /// </summary>
    public class AuthorizationResponse
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="result">One of the <see cref="AuthManagerAuthorizationResult"/> values</param>
        /// <param name="authorizationToken">AuthorizationToken if successful, null if not</param>
        /// <param name="responseText">Response text from the server</param>
        public AuthorizationResponse(string result, AuthorizationToken authorizationToken, string responseText)
        {
            // result is a plain string rather than an enum, so nothing here limits it to known
            // values. Token is expected to be null when authorization failed.
            Result = result;
            Token = authorizationToken;
            ResponseText = responseText;
        }

        /// <summary>
        /// Authorization result
        /// </summary>
        public string Result { get; private set; }

        /// <summary>
        /// Authorization token
        /// </summary>
        public AuthorizationToken Token { get; private set; }

        /// <summary>
        /// Raw service response text
        /// </summary>
        public string ResponseText { get; private set; }
    }
}
