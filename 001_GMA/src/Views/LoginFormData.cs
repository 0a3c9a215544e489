/*
 * Plain mutable container for login form input, with no validation or behavior of its own.
 */
namespace GMA.Views
{
    class LoginFormData
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string GymName { get; set; }

        public bool SaveCredentials { get; set; }

        public string DeviceId { get; set; }
    }

}
