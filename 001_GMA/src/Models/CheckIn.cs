/*
 * Describes one check-in: its subscription, check-in and check-out times, time spent, status and
 * locker value. It also derives display text and a color from whether the check-in has a schedule.
 */
using Xamarin.Forms;

namespace GMA.Models
{
    public class CheckIn
    {
        public int id { get; set; }
        public string subscription_name { get; set; }
        public string check_in { get; set; }
        public string check_out { get; set; }
        public string time_spent { get; set; }
        public string status { get; set; }
        public object closet_no { get; set; }
        public bool has_schedule { get; set; }
        public string schedule_name { get; set; }

        /// <summary>
        /// Returns an orange hex code when has_schedule is true and the color name "Red" otherwise.
        /// </summary>
        public string schedule_icon_color
        {
            get
            {
                if (has_schedule == true) return "#FF9E00";
                return "Red";
            }
        }
        public string has_schedule_name
        {
            get
            {
                // When there is no schedule, the localized resource text is used instead, so any
                // schedule_name value is ignored.
                if (has_schedule == true) return schedule_name;
                else return Resources.AppResources.CheckInNoSchedule;
            }
        }
    }
}
