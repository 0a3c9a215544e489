/*
 * Carries a status string and a message string together.
 */
namespace GMA.Models
{
    public class AttendeeResponse
    {
        public string status { get; set; }
        public string message { get; set; }
    }
}
