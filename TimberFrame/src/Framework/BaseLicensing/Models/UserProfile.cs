/*
 * Stored user details; the license dialogs join Name and Surname and copy Email and Company into a
 * Customer.
 */
namespace TimberFrame.Framework.BaseLicensing.Models
{
    public class UserProfile
    {
        public string Email { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Company { get; set; }
        public string SupportEmail { get; set; }
    }
}
