/*
 * Data shapes listing gyms by name with the subdomain each one uses.
 */
using System.Collections.Generic;

namespace GMA.Models
{
	public class SubdomainList
	{
		public List<Subdomain> subdomains { get; set; }
	}
	public class Subdomain
	{
		public string gym_name { get; set; }
		public string subdomain { get; set; }
	}
}
