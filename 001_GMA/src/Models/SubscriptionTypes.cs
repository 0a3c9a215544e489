/*
 * Data shapes for purchasable subscription types, a flat list of them, and categories that group
 * subscriptions under a name and count.
 */
using System.Collections.Generic;

namespace GMA.Models
{
	public class SubscriptionTypes
	{
		public string id { get; set; }
		public string name { get; set; }
		public string subscription_type { get; set; }
		public string price { get; set; }
		public string period { get; set; }
		public string details { get; set; }
		public bool has_online_payments { get; set; }
		public bool ShowDetails
		{
			get
			{
				// Only an exactly empty details string hides details; null still counts as
				// present.
				return this.details != "";
			}
		}
	}

	public class SubscriptionTypeList
	{
		public List<SubscriptionTypes> results { get; set; }
	}

	public class SubscriptionCategories
    {
		public string category_name { get; set; }
		public int count { get; set; }
		public List<SubscriptionTypes> subscriptions { get; set; }
    }

	public class SubscriptionCategoriesList
	{
		public List<SubscriptionCategories> results { get; set; }
	}
}
