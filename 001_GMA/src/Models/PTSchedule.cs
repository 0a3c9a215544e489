/*
 * Data shapes for personal training sessions and recurring payments. Each has small read-only
 * properties that turn raw fields into display values such as titles, visibility flags and
 * colours.
 */
using GMA.Resources;
using System.Collections.Generic;
using Xamarin.Forms;

namespace GMA.Models
{
	public class PTSchedule
	{
		public int id { get; set; }
		public string title { get; set; }
		public string gym_resource { get; set; }
		public string event_start_day { get; set; }
		public string event_start_date { get; set; }
		public string event_hours { get; set; }
		public string trainer_name { get; set; }
		public string status { get; set; }
		public string status_labels { get; set; }
		public string description { get; set; }
		public bool is_online { get; set; }
		public object host_url { get; set; }
		public string online_title
		{
			get
			{
				// Online sessions get " - Online" appended, so title Yoga becomes "Yoga - Online".
				if (this.is_online)
					return this.title + " - Online";
				else
					return this.title;
			}
		}

		public bool ShowDetails
		{
			get
			{
				// Only an exactly empty description hides details; a null description still counts
				// as present.
				return this.description != "";
			}
		}

		public bool hasZoomUrl
		{
			get
			{
				// True only when the session is online and host_url is set. Offline sessions never
				// report a link.
				if (this.is_online == false)
				{
					return false;
				}
				else if (this.is_online == true)
				{
					if (host_url != null)
						return true;
					else
						return false;
				}
				else
					return false;
			}
		}
	}

	/// <summary>
	/// Wrapper holding the sessions under the pt_schedules key.
	/// </summary>
	public class PtScheduleList
	{
		public List<PTSchedule> pt_schedules { get; set; }
	}

	public class RecurrentPayment
	{
		public int id { get; set; }
		public string subscription_name { get; set; }
		public string recuring_payment { get; set; }
		public string next_recurrent_payment_date { get; set; }
		public string recurring_status { get; set; }
		/// <summary>
		/// Hex colour for the status bar, green only when recurring_status is exactly "active".
		/// </summary>
		public string status_color
		{
			get
			{
				if (this.recurring_status == "active")
				{
					return Color.Green.ToHex();
				}
				else
				{
					// Any other status, including null, is shown as red.
					return Color.Red.ToHex();
				}
			}
		}
	}

	public class RecurrentPaymentList
	{
		/// <summary>
		/// Payments come as an array here, while the other list shapes use List.
		/// </summary>
		public RecurrentPayment[] response { get; set; }
		public int count { get; set; }
		public Pagination pagination { get; set; }
	}
}
