/*
 * Carries a message and a status string.
 */
namespace GMA.Models
{
    public class ForgotPasswordModel
    {
        public string message { get; set; }
        public string status { get; set; }
    }
}
