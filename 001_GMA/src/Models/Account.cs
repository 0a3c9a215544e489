/*
 * Holds an account's name, address, logo file and subdomain, and derives a full logo URL and a
 * "city, county" line from them.
 */
namespace GMA.Models
{
    public class Account
    {
        public string name { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string county { get; set; }
        public string logo { get; set; }
        public string subdomain { get; set; }
        /// <summary>
        /// Differs from logo only by letter case; it prefixes a fixed base URL to logo, so a null
        /// logo gives just the base.
        /// </summary>
        public string Logo { get { return "https://members.example/" + logo; } }
        public string CityCounty { get { return city + ", " + county; } }
    }
}
