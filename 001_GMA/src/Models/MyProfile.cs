/*
 * Data shapes for the signed-in member's profile, with field names that mirror snake_case keys,
 * plus its QR code entries. Each entry derives its display title, background colour and icon from
 * whether its type is membership.
 */
using System.Collections.Generic;

namespace GMA.Models
{
	/// <summary>
	/// Has no access modifier, so the class is internal to its assembly.
	/// </summary>
	class MyProfile
	{
		public string first_name { get; set; }
		public string last_name { get; set; }
		public string email { get; set; }
		public string id_number { get; set; }
		public string phone { get; set; }
		public string birthdate { get; set; }
		public string address { get; set; }
		public string city { get; set; }
		public string county { get; set; }
		public string photo { get; set; }
		public string gender { get; set; }
		public string emergency_contact_name { get; set; }
		public string emergency_contact_phone { get; set; }
		public string qr_code { get; set; }
		/// <summary>
		/// These three flags are nullable, so an absent value stays null rather than becoming
		/// false, unlike has_sms_notifications below.
		/// </summary>
		public bool? email_notifications { get; set; }
		public bool? push_notifications { get; set; }
		public bool? sms_notifications { get; set; }
		public bool? show_member_contract { get; set; }
		public bool has_sms_notifications { get; set; }

		public List<QrCodeList> qr_code_lists { get; set; }

		public bool show_vaccinated_info { get; set; }
		public bool is_vaccinated { get; set; }
		public string vaccin_date { get; set; }
		public string vaccin_cert_id { get; set; }
		public string portal_user_id { get; set; }

		public bool set_timer_on_qr { get; set; }
		public bool has_associated_account { get; set; }
		public int account_id { get; set; }
	}

	public class QrCodeList
	{
		public string qr_code_type { get; set; }
		public string qr_code_id { get; set; }
		public string qr_code { get; set; }
		public string title { get; set; }

		public string full_title
		{
			get
			{
				// Only the exact type "membership" takes this branch. Every other value, including
				// null, is labelled as a schedule.
				if (this.qr_code_type == "membership")
				{
					return Resources.AppResources.Membership + ": " + this.title;
				}
				else 
				{
					return Resources.AppResources.Schedule + ": " + this.title;
				}
			}
		}

		public string bg_color
		{
			get
			{
				// Uses the same membership test as full_title, so the title, colour and icon
				// always agree for an entry.
				if (this.qr_code_type == "membership")
				{
					return "#673AB7";
				}
				else
				{
					return "#018786";
				}
			}
		}

		public string icon
		{
			get
			{
				if (this.qr_code_type == "membership")
				{
					return "ﭓ";
				}
				else
				{
					return "\uF0ED";
				}
			}
		}
	}
}
