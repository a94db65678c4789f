namespace Brimeto.Auth
{
    /// <summary>
    /// License Model
    /// </summary>
    public enum LicenseModel
    {
        /// <summary>
        /// Named license usage
        /// </summary>
        Named,

        /// <summary>
        /// Floating license usage
        /// </summary>
        Floating
    }
}
