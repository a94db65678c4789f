namespace Brimeto.Auth
{
    /// <summary>
    /// Token of a signed-in user, which must be used for requesting authorization and profile.
    /// </summary>
    public abstract class AuthenticationToken
    {
    }
}
