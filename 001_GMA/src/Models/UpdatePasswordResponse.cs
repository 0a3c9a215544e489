/*
 * Carries a status string and an errors value kept as a single string.
 */
namespace GMA.Models
{
    public class UpdatePasswordResponse
    {
        public string status { get; set; }
        public string errors { get; set; }
    }
}
