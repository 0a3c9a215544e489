/*
 * Groups the sign-in fields, including grant type, display language and device id, in an internal
 * type. A separate public type holds a new password and its confirmation.
 */
namespace GMA.Models
{
    class LoginData
    {
        public string email { get; set; }
        public string password { get; set; }
        public string gym_name { get; set; }
        public string grant_type { get; set; }
        public string display_language { get; set; }
        public string device_id { get; set; }
    }
    public class PasswordModel
    {
        public string password { get; set; }
        public string password_confirmation { get; set; }
    }
}
