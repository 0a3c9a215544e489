// Stand-in for the gym's server (the app's web backend, which can't be had here): the shape of
// its seed file, seed.json. Names are the seed's own (snake_case). Every "day" counts days from the
// day the server starts and every time is HH:mm, so the data stays current whenever it runs.
using System.Collections.Generic;

namespace Backend;

public class Seed
{
    public List<AppBuild> app_builds { get; set; } = new();
    public List<GymData> gyms { get; set; } = new();
    public List<MemberData> members { get; set; } = new();
}

public class AppBuild
{
    public string platform { get; set; } = "";
    public string build { get; set; } = "";
    public string version { get; set; } = "";
    public int day { get; set; }
}

public class OpeningDay
{
    public bool isActive { get; set; }
    public string timeFrom { get; set; } = "";
    public string timeTill { get; set; } = "";
}

public class GymData
{
    public string subdomain { get; set; } = "";
    public int account_id { get; set; }
    public string gym_name { get; set; } = "";
    public string? email { get; set; }
    public string? company_name { get; set; }
    public string? c_identifier { get; set; }
    public string? c_registry_number { get; set; }
    public string? social_capital { get; set; }
    public string? address { get; set; }
    public string? city { get; set; }
    public string? county { get; set; }
    public string? country { get; set; }
    public string? phone { get; set; }
    public string? web_address { get; set; }
    public string? logo { get; set; }
    public string? facebook_url { get; set; }
    public bool is_open_non_stop { get; set; }
    /// <summary>Seven days, Monday first.</summary>
    public List<OpeningDay> opening_hours { get; set; } = new();
    public bool has_online_payments { get; set; }
    public bool show_checkins_count_on_mobile { get; set; }
    public bool has_online_trainings { get; set; }
    public bool is_using_cabinet_locks { get; set; }
    public string? cabinet_label { get; set; }
    public bool set_timer_on_qr { get; set; }
    public bool has_sms_notifications { get; set; }
    public bool show_member_contract { get; set; }
    public bool show_vaccinated_info { get; set; }
    public bool display_seats_occupied { get; set; }
    public bool display_waiting_list_count { get; set; }
    public List<ClosedPeriodData> closed_periods { get; set; } = new();
    public List<ResourceData> resources { get; set; } = new();
    public List<ClassData> classes { get; set; } = new();
    public List<CategoryData> subscription_categories { get; set; } = new();
    public List<VideoCategoryData> video_categories { get; set; } = new();
}

public class ClosedPeriodData
{
    public string title { get; set; } = "";
    /// <summary>"closed", or "open" for a day with special hours.</summary>
    public string status { get; set; } = "";
    public int day { get; set; }
    public string? time_from { get; set; }
    public string? time_till { get; set; }
}

public class ResourceData
{
    public int id { get; set; }
    public string name { get; set; } = "";
}

public class ClassData
{
    public int id { get; set; }
    public int resource_id { get; set; }
    public string title { get; set; } = "";
    public int day { get; set; }
    public string start { get; set; } = "";
    public string end { get; set; } = "";
    public string? trainer_name { get; set; }
    public int seats { get; set; }
    public bool has_waiting_list { get; set; }
    /// <summary>Member ids holding a seat, and those waiting for one, first come first.</summary>
    public List<int> attendees { get; set; } = new();
    public List<int> waiting_list { get; set; } = new();
    public bool is_online { get; set; }
    public string? host_url { get; set; }
    public string? description { get; set; }
    /// <summary>"active" or "canceled".</summary>
    public string status { get; set; } = "active";
    public string? canceled_reason { get; set; }
}

public class CategoryData
{
    public string category_name { get; set; } = "";
    public List<SubscriptionData> subscriptions { get; set; } = new();
}

public class SubscriptionData
{
    public string id { get; set; } = "";
    public string name { get; set; } = "";
    public string? subscription_type { get; set; }
    public string? price { get; set; }
    public string? period { get; set; }
    public string? details { get; set; }
    public bool has_online_payments { get; set; }
}

public class VideoCategoryData
{
    public int id { get; set; }
    public string title { get; set; } = "";
    public string? subtitle { get; set; }
    public string? description { get; set; }
    public string? thumbnail_file_name { get; set; }
    public List<VideoData> videos { get; set; } = new();
}

public class VideoData
{
    public int id { get; set; }
    public string title { get; set; } = "";
    public string? subtitle { get; set; }
    public string? video_type { get; set; }
    public string url { get; set; } = "";
    public string? thumbnail_file_name { get; set; }
}

public class MemberData
{
    public int id { get; set; }
    /// <summary>The gym's subdomain.</summary>
    public string gym { get; set; } = "";
    public string email { get; set; } = "";
    public string password { get; set; } = "";
    public string portal_user_id { get; set; } = "";
    /// <summary>When set, the only device the account signs in from.</summary>
    public string? locked_device_id { get; set; }
    public bool deleted { get; set; }
    public string? first_name { get; set; }
    public string? last_name { get; set; }
    public string? id_number { get; set; }
    public string? phone { get; set; }
    /// <summary>yyyy-MM-dd.</summary>
    public string? birthdate { get; set; }
    public string? address { get; set; }
    public string? city { get; set; }
    public string? county { get; set; }
    public string? photo { get; set; }
    public string? gender { get; set; }
    public string? emergency_contact_name { get; set; }
    public string? emergency_contact_phone { get; set; }
    public string? qr_code { get; set; }
    public bool email_notifications { get; set; }
    public bool push_notifications { get; set; }
    public bool sms_notifications { get; set; }
    public bool is_vaccinated { get; set; }
    public string? vaccin_date { get; set; }
    public string? vaccin_cert_id { get; set; }
    public bool has_associated_account { get; set; }
    public List<DeviceData> devices { get; set; } = new();
    public List<MembershipData> memberships { get; set; } = new();
    public List<CheckInData> check_ins { get; set; } = new();
    public List<PaymentData> payments { get; set; } = new();
    public List<RecurrentData> recurrent_payments { get; set; } = new();
    public List<MeasurementData> measurements { get; set; } = new();
    public List<NotificationData> notifications { get; set; } = new();
    public List<PtData> pt_schedules { get; set; } = new();
}

public class DeviceData
{
    public string player_id { get; set; } = "";
    public string? mobile_type { get; set; }
}

public class MembershipData
{
    public int id { get; set; }
    public string subscription_name { get; set; } = "";
    public string? type { get; set; }
    public int due_day { get; set; }
    public int expires_day { get; set; }
    /// <summary>Null for a membership by time; else the visits it allows.</summary>
    public int? max_visits { get; set; }
    public bool frozen { get; set; }
    /// <summary>"-" when the membership has no code.</summary>
    public string qr_code { get; set; } = "-";
}

public class CheckInData
{
    public int id { get; set; }
    public int membership_id { get; set; }
    public int day { get; set; }
    public string @in { get; set; } = "";
    /// <summary>Null while the member is still in the gym.</summary>
    public string? @out { get; set; }
    public int? closet_no { get; set; }
    public string? schedule_name { get; set; }
}

public class PaymentData
{
    public int id { get; set; }
    public string subscription_name { get; set; } = "";
    public string? subscription_type { get; set; }
    public string? period { get; set; }
    public string? payment_value { get; set; }
    public string? created_by { get; set; }
    public int day { get; set; }
    public int expires_day { get; set; }
    public string? payment_type { get; set; }
    /// <summary>"success" or "error".</summary>
    public string status_code { get; set; } = "success";
    public string? invoice_id { get; set; }
}

public class RecurrentData
{
    public int id { get; set; }
    public string subscription_name { get; set; } = "";
    public string amount { get; set; } = "";
    public string interval { get; set; } = "month";
    public int next_day { get; set; }
    public string recurring_status { get; set; } = "active";
}

public class MeasurementData
{
    public int id { get; set; }
    public int day { get; set; }
    public string? weight { get; set; }
    public string? height { get; set; }
    public string? blood_pressure_systolic { get; set; }
    public string? blood_pressure_diastolic { get; set; }
    public string? heart_rate { get; set; }
    public string? shoulders { get; set; }
    public string? bust { get; set; }
    public string? arm { get; set; }
    public string? body_fat { get; set; }
    public string? waist { get; set; }
    public string? thigh { get; set; }
    public string? buttock { get; set; }
    public string? metabolic_active_rate { get; set; }
    public string? metabolic_baze_rate { get; set; }
    public string? metabolic_age { get; set; }
}

public class NotificationData
{
    public int id { get; set; }
    public string message { get; set; } = "";
    /// <summary>"push", "email" or "sms".</summary>
    public string type { get; set; } = "push";
    public int day { get; set; }
    public string time { get; set; } = "00:00";
}

public class PtData
{
    public int id { get; set; }
    public string title { get; set; } = "";
    public int resource_id { get; set; }
    public int day { get; set; }
    public string start { get; set; } = "";
    public string end { get; set; } = "";
    public string? trainer_name { get; set; }
    public string status { get; set; } = "active";
    public string? description { get; set; }
    public bool is_online { get; set; }
    public string? host_url { get; set; }
}
