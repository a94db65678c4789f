/*
 * Holds the result of a license check; the trial and purchase dialogs read only name, email and
 * company from it to prefill the customer.
 */
using Newtonsoft.Json;
using System.Net.Http;

namespace TimberFrame.Framework.BaseLicensing.LicenseResult
{
 public class LicenseCheck
    {
        public bool valid { get; set; }
        public string state { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string company { get; set; }
        public string license_type { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }


    }
}
