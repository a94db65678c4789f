namespace Brimeto.Auth
{
    /// <summary>
    /// This class represents a health status response.
    /// </summary>
    public class HealthStatusResponse
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="result">Boolean value of health status</param>
        /// <param name="responseText">Response text</param>
        public HealthStatusResponse(bool result, string responseText)
        {
            // Result carries the health verdict; responseText is only informational.
            Result = result;
            ResponseText = responseText;
        }
        
        /// <summary>
        /// Result of health check
        /// </summary>
        public bool Result { get; private set; }

        /// <summary>
        /// Raw service response text
        /// </summary>
        public string ResponseText { get; private set; }
    }
}
