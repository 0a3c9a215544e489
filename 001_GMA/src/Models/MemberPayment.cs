/*
 * Describes one payment for a subscription: its value, type and period, creator, payment and
 * creation dates, expiry, status and invoice details. It also derives a display color from the
 * status code.
 */
using Xamarin.Forms;

namespace GMA.Models
{
    public class MemberPayment
    {
        public int id { get; set; }
        public string subscription_name { get; set; }
        public string expires_at { get; set; }
        public string payment_value { get; set; }
        public string subscription_type { get; set; }
        public string period { get; set; }
        public string created_by { get; set; }
        public string payment_date { get; set; }
        public string payment_type { get; set; }
        public string created_at { get; set; }
        public string status { get; set; }
        public string status_code { get; set; }
        public bool has_invoice { get; set; }
        public string invoice_id { get; set; }
        /// <summary>
        /// Only the exact status_code "error" gives red; any other value, null included, gives
        /// green. The color comes back as a hex string from Xamarin.Forms Color.ToHex.
        /// </summary>
        public string status_color
        {
            get
            {
                if (this.status_code == "error")
                {
                    return Color.Red.ToHex();
                }
                else
                {
                    return Color.Green.ToHex();
                }
            }
        }
    }
}
