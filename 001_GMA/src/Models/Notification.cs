/*
 * Data shapes for notifications: a single message record, and a page of them paired with its
 * pagination details.
 */
using System.Collections.Generic;

namespace GMA.Models
{
	public class Notification
	{
		public int id { get; set; }
		public string message { get; set; }
		public string type { get; set; }
		public string recipient { get; set; }
		public string created_at { get; set; }
	}

	public class NotificationList
	{
		public List<Notification> response { get; set; }
		public Pagination pagination { get; set; }
	}
}
