// Stand-in for the gym's server (the app's web backend, which can't be had here). It serves every
// call of 001_GMA/src/Api/RESTApi.cs from data kept in memory, loaded at start from seed.json beside
// it (or the file given with --seed PATH), and does the real work: checks passwords and tokens,
// books and frees seats, pages lists, filters classes by date and resource, and keeps every change
// until it stops. Field names are exactly the app's model property names.
// Start: dotnet run --project stubs/Backend --urls http://127.0.0.1:5080
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Backend;

// Every request has leading double slashes collapsed, then waits on a one-slot semaphore. /v2
// calls then pass one of two filters: Basic endpoints compare the Authorization header with one
// fixed string, and Bearer endpoints look the token up in the sessions dictionary that
// /oauth/token fills, refuse a missing, expired or deleted member with 401, and store member and
// session in HttpContext.Items for Me and Ro. Seed dates are day offsets from today, which D, DT
// and At turn into dates. Lists go through Page in pages of 15. Booking and freeing change the
// class lists in place, and a freed seat can pass to the first member on the waiting list.
const int PageSize = 15;
const string NotAuthorized = "{\"error\":\"Not authorized\",\"status\":401}";
var inv = CultureInfo.InvariantCulture;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = null;
    o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
});
var app = builder.Build();

var seedPath = app.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
var db = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath))!;
// The pair the app sends for its Basic calls, unless --basic_auth user:password says otherwise.
var basicAuth = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(app.Configuration["basic_auth"] ?? "BASIC_AUTH_USER:BASIC_AUTH_PASSWORD"));
var today = DateTime.Today;
var sessions = new Dictionary<string, Session>();
var gate = new SemaphoreSlim(1);

// RESTApi calls measurements as BASE_PATH + "/v2/...", so the path starts with "//": routing runs
// after this, on the path with its leading slashes made one.
app.Use((ctx, next) =>
{
    var path = ctx.Request.Path.Value;
    if (path != null && path.StartsWith("//")) ctx.Request.Path = "/" + path.TrimStart('/');
    return next();
});
app.UseRouting();
// One request at a time: the data is plain lists in memory.
app.Use(async (ctx, next) =>
{
    await gate.WaitAsync();
    try { await next(); } finally { gate.Release(); }
});

// ---- helpers ----
GymData GymOf(MemberData m) => db.gyms.First(g => g.subdomain == m.gym);
MemberData Me(HttpContext ctx) => (MemberData)ctx.Items["member"]!;
bool Ro(HttpContext ctx) => ((Session)ctx.Items["session"]!).lang.StartsWith("ro");
string T(HttpContext ctx, string en, string ro) => Ro(ctx) ? ro : en;
string D(int day) => today.AddDays(day).ToString("dd.MM.yyyy", inv);
string DT(int day, string time) => D(day) + " " + time;
DateTime At(int day, string time) => today.AddDays(day) + TimeSpan.Parse(time, inv);
string DayName(HttpContext ctx, int day)
{
    var name = new CultureInfo(Ro(ctx) ? "ro-RO" : "en-US").DateTimeFormat.GetDayName(today.AddDays(day).DayOfWeek);
    return char.ToUpper(name[0]) + name[1..];
}
string Duration(double minutes) => $"{(int)minutes / 60}h {(int)minutes % 60}m";
double Minutes(CheckInData c)
{
    var span = TimeSpan.Parse(c.@out!, inv) - TimeSpan.Parse(c.@in, inv);
    return (span < TimeSpan.Zero ? span + TimeSpan.FromDays(1) : span).TotalMinutes;
}
bool SameText(string? a, string? b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
string Norm(string? s) => (s ?? "").ToLowerInvariant().Replace(" ", "");
void Log(MemberData m, string what) => Console.WriteLine($"[backend] {m.email} ({m.gym}): {what}");

// A page of 15 (1-based; past the last page an empty response).
object Page<T>(IEnumerable<T> all, string? page, bool withCount = false)
{
    var list = all.ToList();
    var p = int.TryParse(page, out var n) && n > 0 ? n : 1;
    var items = list.Skip((p - 1) * PageSize).Take(PageSize).ToList();
    var pagination = new { current_page = p, pages = (list.Count + PageSize - 1) / PageSize, total = list.Count, page_size = PageSize, count = items.Count };
    return withCount ? new { response = items, count = items.Count, pagination } : new { response = items, pagination };
}

string MembershipStatus(MembershipData m) => m.frozen ? "freezed" : m.due_day <= 0 && m.expires_day >= 0 ? "active" : "inactive";

object Calendar(HttpContext ctx, GymData g, ClassData c, MemberData me)
{
    bool seat = c.attendees.Contains(me.id), booked = seat || c.waiting_list.Contains(me.id);
    return new
    {
        c.id, c.title,
        gym_resource = g.resources.FirstOrDefault(r => r.id == c.resource_id)?.name,
        event_start_day = DayName(ctx, c.day), event_start_date = D(c.day), event_hours = c.start + " - " + c.end,
        c.status, c.trainer_name,
        status_labels = c.status == "canceled" ? T(ctx, "Canceled", "Anulat") : T(ctx, "Active", "Activ"),
        has_subscribed = booked,
        can_remove_appointment = booked && c.status == "active",
        c.canceled_reason,
        online_left_appointments = Math.Max(0, c.seats - c.attendees.Count),
        online_total_appointments = c.seats,
        has_seat = seat,
        qr_code = seat && !c.is_online ? $"calendar_id={c.id}&member_id={me.id}" : "",
        c.has_waiting_list, c.is_online, c.host_url,
        description = c.description ?? "",
        g.display_seats_occupied, g.display_waiting_list_count,
        waiting_list_count = c.waiting_list.Count
    };
}

IEnumerable<ClassData> Booked(GymData g, MemberData me) =>
    g.classes.Where(c => c.day >= 0 && (c.attendees.Contains(me.id) || c.waiting_list.Contains(me.id)))
             .OrderBy(c => At(c.day, c.start)).ThenBy(c => c.id);

// The codes the member shows at the door: each active membership's, then each booked class's.
List<object> QrCodes(GymData g, MemberData me) =>
    me.memberships.Where(m => m.qr_code != "-" && MembershipStatus(m) == "active")
        .Select(m => (object)new { qr_code_type = "membership", qr_code_id = m.qr_code, qr_code = m.qr_code, title = m.subscription_name })
    .Concat(Booked(g, me).Where(c => c.attendees.Contains(me.id) && !c.is_online && c.status == "active")
        .Select(c => (object)new { qr_code_type = "schedule", qr_code_id = $"calendar_id={c.id}&member_id={me.id}", qr_code = $"calendar_id={c.id}&member_id={me.id}", title = $"{c.title} {D(c.day)} {c.start}" }))
    .ToList();

object Account(GymData g) => new { name = g.gym_name, g.address, g.city, g.county, g.logo, g.subdomain };

// ---- sign-in (no auth) ----
app.MapPost("/oauth/token", (LoginBody body) =>
{
    var member = db.members.FirstOrDefault(m => !m.deleted && SameText(m.email, body.email) && m.password == body.password
        && (string.IsNullOrEmpty(body.gym_name) || m.gym == body.gym_name));
    if (member == null || body.grant_type != "password")
        return Results.Json(new { error = "invalid_grant", error_description = "The email, password or gym is not right." }, statusCode: 401);
    if (member.locked_device_id != null && member.locked_device_id != body.device_id)
        return Results.Json(new { error = "device_locked", error_description = "This account is locked to another device." }, statusCode: 423);
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
    var created = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    sessions[token] = new Session(member.id, body.display_language ?? "ro", created + 30 * 24 * 3600);
    Log(member, "signed in" + (body.device_id != null ? " from device " + body.device_id : ""));
    return Results.Json(new
    {
        access_token = token, token_type = "Bearer", expires_in = 30 * 24 * 3600,
        refresh_token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant(),
        scope = "public", created_at = (int)created
    });
});

app.MapGet("/users/get_subdomains", (string? email) => new
{
    subdomains = db.members.Where(m => !m.deleted && SameText(m.email, email))
        .Select(m => new { GymOf(m).gym_name, subdomain = m.gym }).ToList()
});

// ---- Basic auth: gym search, forgotten password ----
var basic = app.MapGroup("/v2").AddEndpointFilter(async (ic, next) =>
    ic.HttpContext.Request.Headers.Authorization.ToString() == basicAuth
        ? await next(ic) : Results.Text(NotAuthorized, "application/json", statusCode: 401));

basic.MapGet("/accounts/search_gyms_by_code", (string? gym_name) =>
{
    var q = Norm(gym_name);
    return q == "" ? new List<object>()
        : db.gyms.Where(g => Norm(g.gym_name).Contains(q) || g.subdomain.Contains(q)).Select(Account).ToList();
});

basic.MapGet("/accounts/search_gym", (string? gym_name) =>
{
    var q = Norm(gym_name);
    var gym = db.gyms.FirstOrDefault(g => g.subdomain == q || Norm(g.gym_name) == q)
        ?? db.gyms.FirstOrDefault(g => q != "" && (Norm(g.gym_name).Contains(q) || g.subdomain.Contains(q)));
    return gym == null ? Results.Json(new { error = "gym_not_found" }, statusCode: 404) : Results.Json(Account(gym));
});

basic.MapGet("/pus/forgot_password", (string? email, string? gym_name) =>
{
    var member = db.members.FirstOrDefault(m => !m.deleted && SameText(m.email, email) && (string.IsNullOrEmpty(gym_name) || m.gym == gym_name));
    if (member == null) return new { message = "email_not_found", status = "error" };
    Log(member, "password reset link sent");
    return new { message = "password_reset_link", status = "ok" };
});

// ---- Bearer token: everything else ----
var api = app.MapGroup("/v2").AddEndpointFilter(async (ic, next) =>
{
    var ctx = ic.HttpContext;
    var header = ctx.Request.Headers.Authorization.ToString();
    var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : "";
    var member = sessions.TryGetValue(token, out var s) && s.expires > DateTimeOffset.UtcNow.ToUnixTimeSeconds()
        ? db.members.FirstOrDefault(m => m.id == s.member_id && !m.deleted) : null;
    if (member == null) return Results.Text(NotAuthorized, "application/json", statusCode: 401);
    ctx.Items["member"] = member;
    ctx.Items["session"] = s;
    ctx.Items["token"] = token;
    return await next(ic);
});

api.MapGet("/members/me", (HttpContext ctx) =>
{
    var me = Me(ctx); var g = GymOf(me);
    return new
    {
        me.first_name, me.last_name, me.email, me.id_number, me.phone, me.birthdate, me.address, me.city, me.county,
        me.photo, me.gender, me.emergency_contact_name, me.emergency_contact_phone, me.qr_code,
        me.email_notifications, me.push_notifications, me.sms_notifications,
        g.show_member_contract, g.has_sms_notifications,
        qr_code_lists = QrCodes(g, me),
        g.show_vaccinated_info, me.is_vaccinated, me.vaccin_date, me.vaccin_cert_id, me.portal_user_id,
        g.set_timer_on_qr, me.has_associated_account, g.account_id
    };
});

api.MapGet("/members/gym_info", (HttpContext ctx) =>
{
    var g = GymOf(Me(ctx));
    return new
    {
        g.gym_name, g.email, g.company_name, g.c_identifier, g.c_registry_number, g.social_capital, g.address, g.city,
        g.county, g.country, g.phone, opening_hours = JsonSerializer.Serialize(g.opening_hours), g.web_address, g.logo,
        g.facebook_url, g.is_open_non_stop
    };
});

api.MapGet("/members/get_closed_periods", (HttpContext ctx) =>
    GymOf(Me(ctx)).closed_periods.Where(p => p.day >= 0).OrderBy(p => p.day)
        .Select(p => new { p.title, p.status, date = D(p.day), p.time_from, p.time_till }).ToList());

api.MapGet("/dashboard", (HttpContext ctx) =>
{
    var me = Me(ctx); var g = GymOf(me);
    var month = me.check_ins.Where(c => today.AddDays(c.day).Month == today.Month && today.AddDays(c.day).Year == today.Year).ToList();
    var done = month.Where(c => c.@out != null).Select(Minutes).ToList();
    var current = me.memberships.Where(m => MembershipStatus(m) == "active").OrderByDescending(m => m.expires_day).FirstOrDefault();
    return new
    {
        members_in_gym = db.members.Count(m => m.gym == g.subdomain && !m.deleted && m.check_ins.Any(c => c.day == 0 && c.@out == null)),
        current_month_checkins = month.Count,
        average = Duration(done.Count > 0 ? done.Average() : 0),
        membership_expires_at = current != null ? D(current.expires_day) : "-",
        g.has_online_payments, g.show_checkins_count_on_mobile, g.has_online_trainings, g.is_using_cabinet_locks,
        g.cabinet_label, g.facebook_url,
        has_recurrent_payments = me.recurrent_payments.Count > 0,
        membership_expires_at_label = current?.subscription_name ?? ""
    };
});

api.MapGet("/dashboard/get_app_latest_version", () =>
{
    string? Latest(string platform) => db.app_builds.Where(b => b.platform == platform && b.day <= 0)
        .OrderByDescending(b => decimal.TryParse(b.build, inv, out var n) ? n : 0).FirstOrDefault()?.build;
    return new { android_app = Latest("android"), ios_app = Latest("ios") };
});

api.MapGet("/members/memberships", (HttpContext ctx, string? page) =>
{
    var me = Me(ctx);
    return Page(me.memberships.OrderByDescending(m => m.due_day).Select(m =>
    {
        var status = MembershipStatus(m);
        var used = me.check_ins.Count(c => c.membership_id == m.id);
        return new
        {
            m.id, m.subscription_name, m.type, status,
            status_label = status == "active" ? T(ctx, "Active", "Activ") : status == "freezed" ? T(ctx, "Frozen", "Înghețat") : T(ctx, "Inactive", "Inactiv"),
            due_date = D(m.due_day), expires_at = D(m.expires_day),
            visits = m.max_visits != null ? $"{used}/{m.max_visits}" : used.ToString(),
            m.qr_code
        };
    }), page);
});

api.MapGet("/members/check_ins", (HttpContext ctx, string? page) =>
{
    var me = Me(ctx); var g = GymOf(me);
    return Page(me.check_ins.OrderByDescending(c => At(c.day, c.@in)).Select(c => new
    {
        c.id,
        subscription_name = me.memberships.FirstOrDefault(m => m.id == c.membership_id)?.subscription_name,
        check_in = DT(c.day, c.@in),
        check_out = c.@out != null ? DT(c.day, c.@out) : "-",
        time_spent = c.@out != null ? Duration(Minutes(c)) : "-",
        status = c.@out != null ? "checked_out" : "checked_in",
        closet_no = g.is_using_cabinet_locks ? c.closet_no : null,
        has_schedule = c.schedule_name != null,
        c.schedule_name
    }), page);
});

api.MapGet("/members/payments", (HttpContext ctx, string? page) =>
    Page(Me(ctx).payments.OrderByDescending(p => p.day).Select(p => new
    {
        p.id, p.subscription_name, expires_at = D(p.expires_day), p.payment_value, p.subscription_type, p.period,
        p.created_by, payment_date = D(p.day), p.payment_type, created_at = D(p.day),
        status = p.status_code == "error" ? T(ctx, "Failed", "Eșuată") : T(ctx, "Paid", "Plătită"),
        p.status_code, has_invoice = p.invoice_id != null, p.invoice_id
    }), page, true));

api.MapGet("/members/recurrent_payments", (HttpContext ctx, string? page) =>
    Page(Me(ctx).recurrent_payments.OrderBy(r => r.next_day).Select(r => new
    {
        r.id, r.subscription_name,
        recuring_payment = r.amount + " / " + (r.interval == "month" ? T(ctx, "month", "lună") : r.interval),
        next_recurrent_payment_date = D(r.next_day), r.recurring_status
    }), page, true));

api.MapGet("/members/measurements", (HttpContext ctx, string? page) =>
{
    var me = Me(ctx);
    var born = DateTime.TryParseExact(me.birthdate, "yyyy-MM-dd", inv, DateTimeStyles.None, out var b) ? b : (DateTime?)null;
    return Page(me.measurements.OrderByDescending(m => m.day).Select(m =>
    {
        var date = today.AddDays(m.day);
        var age = born == null ? 0 : date.Year - born.Value.Year - (date < born.Value.AddYears(date.Year - born.Value.Year) ? 1 : 0);
        var bmi = double.TryParse(m.weight, inv, out var w) && double.TryParse(m.height, inv, out var h) && h > 0
            ? (w / (h / 100 * h / 100)).ToString("0.0", inv) : null;
        return new
        {
            m.id, age, created_at = D(m.day), m.weight, m.height, m.blood_pressure_systolic, m.blood_pressure_diastolic,
            m.heart_rate, m.shoulders, m.bust, m.arm, m.body_fat, body_mass_index = bmi, m.waist, m.thigh, m.buttock,
            m.metabolic_active_rate, m.metabolic_baze_rate, m.metabolic_age
        };
    }), page, true);
});

api.MapGet("/members/notifications", (HttpContext ctx, string? page) =>
{
    var me = Me(ctx);
    return Page(me.notifications.OrderByDescending(n => At(n.day, n.time)).Select(n => new
    {
        n.id, n.message, n.type,
        recipient = n.type == "email" ? me.email : n.type == "sms" ? me.phone : me.first_name + " " + me.last_name,
        created_at = DT(n.day, n.time)
    }), page);
});

api.MapGet("/members/subscription_types", (HttpContext ctx) =>
{
    var g = GymOf(Me(ctx));
    return new { results = g.subscription_categories.SelectMany(c => c.subscriptions).Select(s => Subscription(g, s)).ToList() };
});

api.MapGet("/members/subscription_types_by_category", (HttpContext ctx) =>
{
    var g = GymOf(Me(ctx));
    return new
    {
        results = g.subscription_categories.Select(c => new
        {
            c.category_name, count = c.subscriptions.Count, subscriptions = c.subscriptions.Select(s => Subscription(g, s)).ToList()
        }).ToList()
    };
});

object Subscription(GymData g, SubscriptionData s) => new
{
    s.id, s.name, s.subscription_type, s.price, s.period, details = s.details ?? "",
    has_online_payments = s.has_online_payments && g.has_online_payments
};

api.MapGet("/training_videos", (HttpContext ctx, string? page) =>
    Page(GymOf(Me(ctx)).video_categories.Select(vc => new
    {
        vc.id, vc.title, vc.subtitle, vc.description, training_video_count = vc.videos.Count, vc.thumbnail_file_name
    }), page));

api.MapGet("/training_videos/{category}", (HttpContext ctx, string category, string? page) =>
{
    var vc = GymOf(Me(ctx)).video_categories.FirstOrDefault(c => c.id.ToString(inv) == category);
    if (vc == null) return Results.Json(new { error = "category_not_found" }, statusCode: 404);
    return Results.Json(Page(vc.videos.Select(v => new
    {
        v.id, v.title, v.subtitle, video_category_id = vc.id, v.video_type, v.url, v.thumbnail_file_name
    }), page));
});

// ---- classes ----
api.MapGet("/calendars/get_gym_resources", (HttpContext ctx) =>
{
    var g = GymOf(Me(ctx));
    return new { response = g.resources.Select(r => new { r.id, r.name }).ToList(), count = g.resources.Count };
});

api.MapGet("/calendars/index_v2", (HttpContext ctx, string? page, string? date, string? time, string? only_a_day, string? gym_resource_id) =>
{
    var me = Me(ctx); var g = GymOf(me);
    var from = DateTime.Now;
    if (DateTime.TryParseExact(date, "yyyy-MM-dd", inv, DateTimeStyles.None, out var day))
        from = TimeSpan.TryParse(time, inv, out var t) ? day + t : day;
    var oneDay = string.Equals(only_a_day, "true", StringComparison.OrdinalIgnoreCase);
    var resource = int.TryParse(gym_resource_id, out var r) ? r : (int?)null;
    return Page(g.classes
        .Where(c => At(c.day, c.start) >= from && (!oneDay || today.AddDays(c.day) == from.Date) && (resource == null || c.resource_id == resource))
        .OrderBy(c => At(c.day, c.start)).ThenBy(c => c.id)
        .Select(c => Calendar(ctx, g, c, me)), page);
});

api.MapPost("/calendars/add_event_attendee", (HttpContext ctx, string? id) =>
{
    var me = Me(ctx);
    var c = GymOf(me).classes.FirstOrDefault(x => x.id.ToString(inv) == id);
    string message;
    if (c == null) message = "calendar_not_found";
    else if (c.attendees.Contains(me.id) || c.waiting_list.Contains(me.id) || c.status != "active") message = "error_attendee";
    else if (c.attendees.Count < c.seats) { c.attendees.Add(me.id); message = "attendee_added"; }
    else if (c.has_waiting_list) { c.waiting_list.Add(me.id); message = "attendee_added_with_warning"; }
    else message = "attendee_no_seat";
    Log(me, $"add_event_attendee {id}: {message}");
    return new { status = message.StartsWith("attendee_added") ? "ok" : "error", message };
});

api.MapPost("/calendars/delete_event_attendee", (HttpContext ctx, string? id) =>
{
    var me = Me(ctx);
    var c = GymOf(me).classes.FirstOrDefault(x => x.id.ToString(inv) == id);
    if (c == null || !(c.attendees.Contains(me.id) || c.waiting_list.Contains(me.id)))
        return new { status = "error", message = "calendar_not_found" };
    c.waiting_list.Remove(me.id);
    if (c.attendees.Remove(me.id) && c.waiting_list.Count > 0 && c.attendees.Count < c.seats)
    {
        c.attendees.Add(c.waiting_list[0]);
        c.waiting_list.RemoveAt(0);
    }
    Log(me, $"delete_event_attendee {id}");
    return new { status = "ok", message = "attendee_removed" };
});

api.MapGet("/calendars/my_schedules", (HttpContext ctx) =>
{
    var me = Me(ctx); var g = GymOf(me);
    return new { calendars = Booked(g, me).Select(c => Calendar(ctx, g, c, me)).ToList() };
});

api.MapGet("/calendars/my_pt_schedules", (HttpContext ctx) =>
{
    var me = Me(ctx); var g = GymOf(me);
    return new
    {
        pt_schedules = me.pt_schedules.OrderBy(p => At(p.day, p.start)).Select(p => new
        {
            p.id, p.title, gym_resource = g.resources.FirstOrDefault(r => r.id == p.resource_id)?.name,
            event_start_day = DayName(ctx, p.day), event_start_date = D(p.day), event_hours = p.start + " - " + p.end,
            p.trainer_name, p.status,
            status_labels = p.status == "canceled" ? T(ctx, "Canceled", "Anulat") : T(ctx, "Active", "Activ"),
            description = p.description ?? "", p.is_online, p.host_url
        }).ToList()
    };
});

// ---- writes ----
api.MapPost("/members/update_password", (HttpContext ctx, PasswordBody? body) =>
{
    var me = Me(ctx);
    if (string.IsNullOrEmpty(body?.password) || string.IsNullOrEmpty(body.password_confirmation))
        return Results.Json(new { status = "error", errors = T(ctx, "Password can't be blank", "Parola nu poate fi goală") }, statusCode: 422);
    if (body.password != body.password_confirmation)
        return Results.Json(new { status = "error", errors = T(ctx, "Password confirmation doesn't match Password", "Confirmarea nu se potrivește cu parola") }, statusCode: 422);
    me.password = body.password;
    Log(me, "password changed");
    return Results.Json(new { status = "ok" });
});

api.MapPost("/members/update_profile", (HttpContext ctx, string? birthdate) =>
{
    var me = Me(ctx);
    if (!DateTime.TryParseExact(birthdate, "yyyy-MM-dd", inv, DateTimeStyles.None, out var date))
        return Results.Json(new { status = "error", message = "invalid_birthdate" }, statusCode: 422);
    me.birthdate = date.ToString("yyyy-MM-dd", inv);
    Log(me, "birthdate " + me.birthdate);
    return Results.Json(new { status = "ok", message = "profile_updated" });
});

api.MapPost("/members/update_member_notifications", (HttpContext ctx, string? notification_type, string? notification_value) =>
{
    var me = Me(ctx);
    if (!bool.TryParse(notification_value, out var on))
        return Results.Json(new { status = "error", message = "invalid_notification_value" }, statusCode: 422);
    switch (notification_type)
    {
        case "email_notifications": me.email_notifications = on; break;
        case "push_notifications": me.push_notifications = on; break;
        case "sms_notifications": me.sms_notifications = on; break;
        default: return Results.Json(new { status = "error", message = "invalid_notification_type" }, statusCode: 422);
    }
    Log(me, $"{notification_type} {on}");
    return Results.Json(new { status = "ok", message = "notifications_updated" });
});

api.MapPost("/members/delete_portal_user", (HttpContext ctx, string? portal_user_id) =>
{
    var me = Me(ctx);
    if (portal_user_id != me.portal_user_id)
        return Results.Json(new { status = "error", message = T(ctx, "This account can't be deleted.", "Acest cont nu poate fi șters.") }, statusCode: 403);
    me.deleted = true;
    foreach (var token in sessions.Where(s => s.Value.member_id == me.id).Select(s => s.Key).ToList()) sessions.Remove(token);
    Log(me, "portal user deleted");
    return Results.Json(new { status = "ok", message = T(ctx, "Your account has been deleted.", "Contul tău a fost șters.") });
});

api.MapPost("/members/cancel_recurrent_payment", (HttpContext ctx, string? id) =>
{
    var me = Me(ctx);
    var r = me.recurrent_payments.FirstOrDefault(x => x.id.ToString(inv) == id);
    if (r == null)
        return Results.Json(new { message = T(ctx, "Recurrent payment not found.", "Plata recurentă nu a fost găsită.") }, statusCode: 404);
    me.recurrent_payments.Remove(r);
    Log(me, $"recurrent payment {id} cancelled");
    return Results.Json(new { message = T(ctx, $"The recurrent payment for {r.subscription_name} has been cancelled.", $"Plata recurentă pentru {r.subscription_name} a fost anulată.") });
});

api.MapPost("/members/add_player", (HttpContext ctx, PlayerBody? body) =>
{
    var me = Me(ctx);
    if (string.IsNullOrEmpty(body?.player_id)) return Results.Json(new { status = "error", message = "player_id_missing" }, statusCode: 422);
    if (!me.devices.Any(d => d.player_id == body.player_id))
        me.devices.Add(new DeviceData { player_id = body.player_id, mobile_type = body.mobile_type });
    Log(me, $"add_player {body.player_id} {body.mobile_type}");
    return Results.Json(new { status = "ok" });
});

api.MapPost("/members/remove_player", (HttpContext ctx, PlayerBody? body) =>
{
    var me = Me(ctx);
    me.devices.RemoveAll(d => d.player_id == body?.player_id);
    Log(me, $"remove_player {body?.player_id}");
    return Results.Json(new { status = "ok" });
});

// For tests on this machine: everything the server holds now (members with their devices and
// bookings, classes) and which member each live token belongs to. Not a call of the app.
app.MapGet("/_backend/state", () => Results.Json(new
{
    db.gyms, db.members, tokens = sessions.Select(s => new { token = s.Key, s.Value.member_id }).ToList()
}));

app.Run();

record Session(int member_id, string lang, long expires);
record LoginBody(string? email, string? password, string? gym_name, string? grant_type, string? display_language, string? device_id);
record PasswordBody(string? password, string? password_confirmation);
record PlayerBody(string? player_id, string? mobile_type);
