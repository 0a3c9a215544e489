/*
 * Holds a gym's public and company details: names, identifier, registry number, social capital,
 * address, contact, opening hours, web and Facebook links, logo, and a flag for non-stop opening.
 */
namespace GMA.Models
{
    public class Gym
    {
        public string gym_name { get; set; }
        public string email { get; set; }
        public string company_name { get; set; }
        public string c_identifier { get; set; }
        public string c_registry_number { get; set; }
        public string social_capital { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string county { get; set; }
        public string country { get; set; }
        public string phone { get; set; }
        public string opening_hours { get; set; }
        public string web_address { get; set; }
        /// <summary>
        /// Unlike Account.Logo, no URL is built from this value; it is kept as given.
        /// </summary>
        public string logo { get; set; }
        public string facebook_url { get; set; }
        public bool is_open_non_stop { get; set; }
    }
}
