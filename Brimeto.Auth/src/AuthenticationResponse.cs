/*
 * Bundles the outcome of a sign-in, refresh or token creation: a result code, the token on
 * success, and a text that holds the error message on failure.
 */
namespace Brimeto.Auth
{
    public class AuthenticationResponse
    {
        public AuthenticationResponse(AuthenticationResult result, AuthenticationToken token, string responseText)
        {
            // token is null when no user is signed in.
            Result = result;
            Token = token;
            ResponseText = responseText;
        }

        public AuthenticationResult Result { get; private set; }

        public AuthenticationToken Token { get; private set; }

        public string ResponseText { get; private set; }
    }
}
