namespace Brimeto.Auth
{
    /// <summary>
    /// Profile Results
    /// </summary>
    public enum ProfileResult
    {
        /// <summary>
        /// Profile success
        /// </summary>
        SUCCESS,

        /// <summary>
        /// Invalid access token once expired
        /// </summary>
        INVALID_ACCESS_TOKEN,

        /// <summary>
        /// error on reducing clock skew
        /// </summary>
        CLOCK_SKEW_ERROR,

        /// <summary>
        /// Unknown profile error
        /// </summary>
        UNKNOWN_ERROR
    }
}
