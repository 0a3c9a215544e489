/*
 * Holds one day's opening-hours row: the day name, the time range, a prepared hours string, a
 * color and an active flag.
 */
namespace GMA.Models
{
    public class GymOpeningHours
    {
        public bool isActive { get; set; }
        public string color { get; set; }
        public string timeFrom { get; set; }
        public string timeTill { get; set; }
        public string dayName { get; set; }
        public string hours { get; set; }
    }
}
