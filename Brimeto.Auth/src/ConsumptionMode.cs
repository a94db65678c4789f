namespace Brimeto.Auth
{
    /// <summary>
    /// Consumption modes
    /// </summary>
    public enum ConsumptionMode
    {
        /// <summary>
        /// Online consumption
        /// </summary>
        Online,

        /// <summary>
        /// Offline consumption
        /// </summary>
        Offline
    }
}
