/*
 * Holds the dashboard summary: members in the gym, this month's check-ins, an average, the
 * membership expiry and its label, the cabinet label, a Facebook link, and flags for online
 * payments, trainings, recurrent payments, cabinet locks and showing check-in counts.
 */
namespace GMA.Models
{
    public class Dashboard
    {
        public int members_in_gym { get; set; }
        public int current_month_checkins { get; set; }
        /// <summary>
        /// The average is text rather than a number, unlike the two counts above it.
        /// </summary>
        public string average { get; set; }
        public string membership_expires_at { get; set; }
        public bool has_online_payments { get; set; }
        public bool show_checkins_count_on_mobile { get; set; }
        public bool has_online_trainings { get; set; }
        public bool is_using_cabinet_locks { get; set; }
        public string cabinet_label { get; set; }
        public string facebook_url { get; set; }
        public bool has_recurrent_payments { get; set; }
        public string membership_expires_at_label { get; set; }
    }
}
