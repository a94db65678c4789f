/*
 * Customer details passed to HttpLogic.CreateLicense. The constructor sets the three text fields
 * to empty strings, so the dialogs' empty checks work before any input, while MacAddress and
 * LicenseType keep their default values.
 */
using System.Windows;
using TimberFrame.Framework.BaseLicensing.Enums;

namespace TimberFrame.Framework.BaseLicensing.Models
{
    public class Customer
    {
        public LicenseType LicenseType { get; set; }
        public string MacAddress { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public string Email { get; set; }



        public Customer()
        {
            this.Name = string.Empty;
            this.Company = string.Empty;
            this.Email = string.Empty;
        }
    }
}
