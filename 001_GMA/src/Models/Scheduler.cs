/*
 * Data shapes for class calendar entries and their list wrappers. Calendar turns raw booking
 * fields into the flags, labels and colours that decide which buttons and warnings a view shows
 * for each entry.
 */
using GMA.Resources;
using System.Collections.Generic;

namespace GMA.Models
{
	public class SchedulerList
	{
		public List<Calendar> response { get; set; }
		public Pagination pagination { get; set; }
	}
	public class MyScheduleList
	{
		public List<Calendar> calendars { get; set; }
	}

	public class Calendar
	{
		public int id { get; set; }
		public string title { get; set; }
		public string gym_resource { get; set; }
		public string event_start_day { get; set; }
		public string event_start_date { get; set; }
		public string event_hours { get; set; }
		public string status { get; set; }
		public string trainer_name { get; set; }
		public string status_labels { get; set; }
		public bool has_subscribed { get; set; }
		public bool can_remove_appointment { get; set; }
		public object canceled_reason { get; set; }
		public int online_left_appointments { get; set; }
		public int online_total_appointments { get; set; }
		public bool has_seat { get; set; }
		public string qr_code { get; set; }
		public bool has_waiting_list { get; set; }
		public bool is_online { get; set; }
		public string host_url { get; set; }
		public string description { get; set; }
		public bool CanReserve
		{
			get
			{
				return this.GetCanReserve();
			}
		}

		public bool ShowDetails
		{
			get
			{
				return this.description != "";
			}
		}

		public bool CanRemoveAppointment
		{
			get
			{
				return this.DisableIfCanceled();
			}
		}

		/// <summary>
		/// Shown only while the member has not subscribed to the entry.
		/// </summary>
		public bool isVisible
		{
			get
			{
				return !has_subscribed;
			}
		}

		/// <summary>
		/// Check-in is offered only for entries that are not online.
		/// </summary>
		public bool showCheckInButton
		{
			get
			{
				if (this.is_online == true)
					return false;
				else
					return true;
			}
		}

		public bool hasZoomUrl
        {
            get
            {
				if (this.is_online == false)
                {
					return false;
                }
                else if (this.is_online == true)
                {
					// An online link counts only once the member has subscribed and host_url is
					// set.
					if (host_url != null && has_subscribed)
						return true;
					else
						return false;
                }
				else
                {
					return false;
                }
            }
        }

		public string HasSeatWarning
		{
			get
			{
				if (this.has_seat)
				{
					return "";
				}
				else
				{
					return AppResources.HasSeatWarning;
				}
			}
		}

		public bool ShowHasSeatWarning
		{
			get
			{
				// Warns a subscribed member who holds no seat, which is the case where
				// HasSeatWarning's text is non-empty.
				if (this.has_seat == false && this.has_subscribed == true)
					return true;
				else
					return false;
			}
		}
        public bool display_seats_occupied { get; set; }
		public bool display_waiting_list_count { get; set; }
        public int waiting_list_count { get; set; }

		/// <summary>
		/// Requires status "active" and no existing subscription. With a waiting list that is
		/// enough; otherwise at least one place must remain.
		/// </summary>
		public bool GetCanReserve()
		{
			if (this.has_waiting_list == true && this.has_subscribed == false && this.status == "active")
			{
				return true;
			}
			else if (this.has_waiting_list == false && this.has_subscribed == false && this.status == "active")
			{
				// Only exactly zero blocks reserving: with 0 left this returns false, and with 3
				// left it returns true.
				if (this.online_left_appointments == 0)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		public bool DisableIfCanceled()
		{
			// Removal is blocked when the entry is canceled or can_remove_appointment is false;
			// CanRemoveAppointment exposes this result.
			if (this.status == "canceled" || !this.can_remove_appointment)
				return false;
			else
				return true;
		}

		public string CancelButtonColor
		{
			get
			{
				// Holding a seat gives the named colour Red; otherwise a fixed hex colour is used.
				if (this.has_seat)
				{
					return "Red";
				}
				else
				{
					return "#FF9E00";
				}
			}
		}

		public string total_appointmens
        {
            get
            {
				// When seats are displayed, left and total are joined as "3/10" for 3 left of 10.
				// Otherwise only the total, "10", appears.
				if (this.display_seats_occupied)
					return this.online_left_appointments.ToString() + "/" + this.online_total_appointments.ToString();
                else
					return this.online_total_appointments.ToString();
			}
        }

		public string online_title
		{
			get
			{
				if (this.is_online)
					return this.title + " - Online";
				else
					return this.title;
			}
		}
	}
}
