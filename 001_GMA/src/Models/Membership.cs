/*
 * Describes one membership with its type, status, dates, visits and QR code, and decides whether
 * the QR code is shown.
 */
namespace GMA.Models
{
    public class Membership
    {
        public int id { get; set; }
        public string subscription_name { get; set; }
        public string type { get; set; }
        public string status { get; set; }
        public string status_label { get; set; }
        public string due_date { get; set; }
        public string expires_at { get; set; }
        public string visits { get; set; }
        public string qr_code { get; set; }
        /// <summary>
        /// Returns false only when qr_code is exactly "-"; null or empty values still count as
        /// showable.
        /// </summary>
        public bool show_qr_code
        {
            get
            {
                if (qr_code == "-") return false;
                else return true;
            }
        }
    }
}
