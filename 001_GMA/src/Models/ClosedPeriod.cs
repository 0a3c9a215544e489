/*
 * Describes a dated period, either closed or with special hours, and derives its title, hours text
 * and color from status.
 */
namespace GMA.Models
{
    public class ClosedPeriod
    {
        public string title { get; set; }
        public string status { get; set; }
        public string date { get; set; }
        public string time_from { get; set; }
        public string time_till { get; set; }
        /// <summary>
        /// No space is added before the parenthesis, so title X with date Y gives "X(Y)".
        /// </summary>
        public string PeriodTitle { get { return title + "(" + date + ")"; } }
        public string hours
        {
            get
            {
                // Only the exact, case-sensitive status "closed" shows the localized Closed text;
                // any other status shows time_from and time_till joined by "-".
                if (this.status == "closed") return Resources.AppResources.Closed;
                else return time_from + "-" + time_till;
            }
        }
        /// <summary>
        /// Uses the same test as hours: a red hex code for "closed" and a green hex code for
        /// anything else.
        /// </summary>
        public string color { get { if (this.status == "closed") return "#e90101"; else return "#217e1b"; } }
    }
}
