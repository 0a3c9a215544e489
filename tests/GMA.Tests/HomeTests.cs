/*
 * Signs a member in through TestPhone against a Server and checks the Home dashboard, the page
 * each tile opens, the update prompt, gym info, subscription types, the payment portal and opening
 * hours. Expected values are read from server.State(), so they follow the seed. Tests that need
 * other data pass Server a lambda that edits the seed. TokenOf and Gym pick one entry from that
 * state, and Single throws when none or several match.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using GMA.Models;
using Xamarin.Forms;
using Xunit;

namespace GMA.Tests
{
    public class HomeTests
    {
        static string TokenOf(Server server, int memberId) =>
            (string)server.State()["tokens"].AsArray().Single(t => (int)t["member_id"] == memberId)["token"];

        static JsonNode Gym(Server server, string subdomain) =>
            server.State()["gyms"].AsArray().Single(g => (string)g["subdomain"] == subdomain);

        [Fact]
        public void J7_Home_shows_the_dashboard_and_each_tile_and_button_goes_where_its_handler_says()
        {
            using var server = new Server();
            using var phone = new TestPhone();

            Assert.Contains("[page] MainPage: Acasă", phone.SignIn("ana@example.com", "ana12345"));
            var ana = server.State()["members"].AsArray().First(m => (string)m["email"] == "ana@example.com");
            var today = DateTime.Today;
            // Counts the check-ins whose day offset from today lands in this month and year. For
            // example, on the 2nd of a month, day -3 falls in the previous month and is not
            // counted.
            var monthCheckins = ana["check_ins"].AsArray().Count(c => today.AddDays((int)c["day"]).Month == today.Month && today.AddDays((int)c["day"]).Year == today.Year);
            var home = phone.Do("show");
            // "Vers: 1.0 | Build: 1" uses the values that AppInfo starts with in the Essentials
            // stub.
            foreach (var line in new[] { "Label members_in_gym: 1", "Label current_month_checkins: " + monthCheckins, "Label cabinet_label: Locker",
                "Label build_vers: Vers: 1.0 | Build: 1", "Button PaymentButton: Plată", "Frame FacebookTile:  [tap]" })
                Assert.Contains(line, home);

            // Each tap must open its page, and back must return Home before the next tap, because
            // every pair starts from the dashboard.
            foreach (var (tap, page) in new[] { ("MeasurementsTile", "Measurements"), ("CheckinsTile", "Checkins"), ("MembershipsTile", "Memberships"),
                ("MemberPaymentsTile", "MemberPayments"), ("OpeningHoursTile", "GymInfo"), ("MySchedulesButton", "MySchedules"),
                ("SchedulersButton", "Schedulers"), ("QrCodeButton", "QrCode"), ("TrainingVideosButton", "TrainingVideoCatogories"),
                ("NotificationsToolbarItem", "Notifications"), ("PaymentButton", "NewPayment") })
            {
                Assert.Contains("[page] " + page, phone.Do("tap " + tap));
                Assert.Contains("[page] MainPage: Acasă", phone.Do("back"));
            }
            // The green-card link carries member 1's token; ana signed in above, so she is member
            // 1.
            Assert.Contains("[browser] https://members.fitclub-hub.example/green_cards?access_token=" + TokenOf(server, 1), phone.Do("tap GreenCertificateButton"));
            Assert.Contains("[browser] " + (string)Gym(server, "irontemple")["facebook_url"], phone.Do("tap FacebookTile"));
        }

        [Fact]
        public void J8_A_newer_android_build_prompts_for_the_update_and_Update_opens_the_store()
        {
            // The added Android build 2 is above the phone's build 1, so signing in lands on
            // VersionInfo instead of Home.
            using var server = new Server(seed => seed["app_builds"].AsArray().Add(new JsonObject { ["platform"] = "android", ["build"] = "2", ["version"] = "1.1", ["day"] = -1 }));
            using var phone = new TestPhone();

            Assert.Contains("[page] VersionInfo", phone.SignIn("ana@example.com", "ana12345"));
            Assert.Contains("Button UpdateBtn: Actualizează", phone.Do("show"));
            Assert.Contains("[browser] https://play.google.com/store/apps/details?id=com.companyname.gma", phone.Do("tap UpdateBtn"));
            Assert.Contains("[page] MainPage: Acasă", phone.Do("back"));
        }

        [Fact]
        public void J9_Gym_info_shows_the_gym_its_hours_and_closed_periods_and_opens_web_and_Facebook()
        {
            using var server = new Server();
            using var phone = new TestPhone();
            phone.SignIn("ana@example.com", "ana12345");
            var gym = Gym(server, "irontemple");

            phone.Do("tap OpeningHoursTile");
            var info = phone.Do("show");

            Assert.StartsWith("[page] GymInfo: Iron Temple Gym", info);
            foreach (var field in new[] { "email", "phone", "address", "city", "county" })
                Assert.Contains($"Entry gym_{field}: {gym[field]}", info);
            Assert.Contains("ListView gym_opening_hours: 7 rows", info);
            Assert.Contains("[1] Label: Luni", info);
            Assert.Contains("[7] Label: Duminică", info);
            Assert.Contains("ListView closed_period: 3 rows", info);
            // Row 2 of the closed periods is dated nine days ahead, in dd.MM.yyyy form.
            Assert.Contains("[2] Label: Public holiday(" + DateTime.Today.AddDays(9).ToString("dd.MM.yyyy") + ")", info);
            Assert.Contains("[browser] " + gym["web_address"], phone.Do("tap gym_web_address"));
            Assert.Contains("[browser] " + gym["facebook_url"], phone.Do("tap facebook_url"));
        }

        [Fact]
        public void J10_Subscription_types_by_category_show_details_and_Buy_opens_the_payment_for_that_subscription()
        {
            using var server = new Server();
            using var phone = new TestPhone();
            phone.SignIn("ana@example.com", "ana12345");
            var fitness = Gym(server, "irontemple")["subscription_categories"][0];

            phone.Do("menu subscription_types");
            Assert.Contains("StackLayout SubscriptionsListLayout: 3 rows", phone.Do("show"));
            // Tapping Fitness 1 opens the first category. "[1]   [2]" is the second subscription
            // nested in that category's row.
            phone.Do("tap Fitness 1");
            var list = phone.Do("show");

            Assert.Contains("[1]   [2] Label: " + fitness["subscriptions"][1]["name"], list);
            Assert.Contains($"[alert] Detalii: {fitness["subscriptions"][0]["details"]} [Ok]", phone.Do("tap Detalii 1"));
            phone.Do("tap Ok");
            // Cumpără 2 buys the second subscription, so the payment WebView's URL must end with
            // that subscription's id.
            Assert.Contains("[page] NewPayment: Plată", phone.Do("tap Cumpără 2"));
            // Trim drops the \r of Windows line ends, and Single fails unless exactly one line
            // starts with WebView.
            Assert.EndsWith("&subscription_id=" + fitness["subscriptions"][1]["id"], phone.Do("show").Split('\n').Single(l => l.StartsWith("WebView")).Trim());
        }

        [Fact]
        public void J11_New_payment_loads_the_portal_with_the_members_token_and_Home_returns_to_the_Shell()
        {
            using var server = new Server();
            using var phone = new TestPhone();
            phone.SignIn("ana@example.com", "ana12345");

            phone.Do("tap PaymentButton");

            // Removing \r lets the trailing \n prove that the URL ends right after the token.
            Assert.Contains("WebView NewPaymentView: https://portal.payments.example/member_payments/new?locale=en&access_token=" + TokenOf(server, 1) + "\n", phone.Do("show").Replace("\r", ""));
            Assert.Contains("[page] MainPage: Acasă", phone.Do("tap Acasă"));
            Assert.Contains("[menu] Acasă (home)", phone.Do("show"));
        }

        /// <summary>Seven days, Monday first, by position; open days in green with their hours, closed ones in red; closed periods only when the gym has some.</summary>
        [Theory]
        [InlineData("ana@example.com", "ana12345", "irontemple")]
        [InlineData("carmen@example.com", "carmen123", "fitzone")]
        public void Opening_hours_days_and_colours(string email, string password, string subdomain)
        {
            using var server = new Server();
            using var phone = new TestPhone();
            phone.SignIn(email, password);
            var gym = Gym(server, subdomain);

            var info = phone.Do("tap OpeningHoursTile") + phone.Do("show");
            var page = (ContentPage)Shell.Current.CurrentPage;
            // Takes the ListView bound to a List<GymOpeningHours>. Single throws unless exactly
            // one list on the page has that source type.
            var days = ((IElementController)page).Descendants().OfType<ListView>().Select(l => l.ItemsSource).OfType<System.Collections.Generic.List<GymOpeningHours>>().Single();

            Assert.Equal(new[] { "Luni", "Marți", "Miercuri", "Joi", "Vineri", "Sâmbătă", "Duminică" }, days.Select(d => d.dayName));
            for (int i = 0; i < 7; i++)
            {
                var day = gym["opening_hours"][i];
                // Seed day i pairs with row i. An active day with timeFrom 08:00 and timeTill
                // 20:00 gives 08:00-20:00 in green, and an inactive day gives Închis in red.
                Assert.Equal((bool)day["isActive"] ? $"{day["timeFrom"]}-{day["timeTill"]}" : "Închis", days[i].hours);
                Assert.Equal((bool)day["isActive"] ? "Green" : "Red", days[i].color);
            }
            // The heading shows only when some closed period has a day offset of zero or more, so
            // past periods alone leave it out.
            Assert.Equal(gym["closed_periods"].AsArray().Any(p => (int)p["day"] >= 0), info.Contains("Perioade de închidere"));
        }

        /// <summary>The prompt shows only when the published Android build is above the phone's (1); the iOS build does not count on Android.</summary>
        [Theory]
        [InlineData("1", "1")]
        [InlineData("1", "2")]
        public void No_update_prompt_unless_the_android_build_is_above_the_phones(string android, string ios)
        {
            using var server = new Server(seed =>
            {
                // Index 0 holds the Android build and index 1 the iOS build, as the parameter
                // names give them. Android stays at 1 in both cases, so an iOS build of 2 must not
                // prompt.
                seed["app_builds"][0]["build"] = android;
                seed["app_builds"][1]["build"] = ios;
            });
            using var phone = new TestPhone();

            var home = phone.SignIn("ana@example.com", "ana12345");

            Assert.Contains("[page] MainPage: Acasă", home);
            Assert.DoesNotContain("VersionInfo", home + phone.Do("show"));
        }
    }
}
