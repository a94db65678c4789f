/*
 * Holds the result of a license creation request; the dialogs close with it when success is true
 * and show response when it is false.
 */
namespace TimberFrame.Framework.BaseLicensing.LicenseResult
{
    public class LicenseCreate
    {
        public bool success { get; set; }
        public string license_type { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
        public string response { get; set; }
    }
}
