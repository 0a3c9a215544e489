/*
 * Drives the signed-in app through its paged member lists, one freshly started backend per test,
 * and checks both the text the phone reports and the live Xamarin.Forms views. Each test starts a
 * Server before the phone, so the backend is listening when the app signs in, and the using scopes
 * dispose both at the end. Commands are plain strings passed to TestPhone.Do, and the text it
 * returns is searched for page, row, alert, toast and launcher markers. Rows and Views walk the
 * current Shell page's visual tree so that view properties such as colours can be asserted
 * directly.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace GMA.Tests
{
    /// <summary>The member's lists: memberships, check-ins, payments, measurements, the user manual, offline.</summary>
    public class ListsTests
    {
        /// <summary>The rows of the list on the shown page, each row's views.</summary>
        static List<List<View>> Rows()
        {
            // Exactly one ListView must be in the current page's content tree; Single throws on
            // none or several, which fails the test rather than reading the wrong list. The cast
            // to ContentPage throws on any other page type.
            var list = Views(((ContentPage)Shell.Current.CurrentPage).Content).OfType<ListView>().Single();
            // Reads the ListView's templated items, one cell per bound item; every cell must be a
            // ViewCell or the Cast throws. Each row becomes the flat list of its views from Views.
            return ((ITemplatedItemsView<Cell>)list).TemplatedItems.Cast<ViewCell>().Select(cell => Views(cell.View).ToList()).ToList();
        }

        /// <summary>
        /// Pre-order, depth-first flattening: the view itself, then recursively a ContentView's
        /// content or a Layout's children; any other view is a leaf. For example, a StackLayout
        /// holding a Label and a Frame whose content is an Image yields StackLayout, Label, Frame,
        /// Image.
        /// </summary>
        static IEnumerable<View> Views(View view) => new[] { view }.Concat(
            view is ContentView content ? Views(content.Content) : view is Layout<View> layout ? layout.Children.SelectMany(Views) : Enumerable.Empty<View>());

        [Fact]
        public void J21_memberships_page_on_scrolling_colour_their_status_and_show_the_QR_code_where_they_have_one()
        {
            // The seed edit marks the first member's first membership frozen, so one row shows the
            // frozen status beside the active ones.
            using var server = new Server(seed => seed["members"][0]["memberships"][0]["frozen"] = true);
            using var phone = TestPhone.SignedIn();

            phone.Do("tap MembershipsTile");
            var screen = phone.Do("show");

            // The first page holds 15 rows; one scroll fetches the rest, bringing the total to 16.
            Assert.Contains("ListView: 15 rows", screen);
            Assert.Contains("[1] Label: Activ", screen);
            Assert.Contains("[1] Button: Cod QR", screen);
            Assert.Contains("[2] Label: Înghețat", screen);
            // Row 3 has no QR button, which covers a membership without a code.
            Assert.DoesNotContain("[3] Button: Cod QR", screen);
            // In each row, the first label with exactly that one-character text is taken and its
            // TextColor is read; First throws if a row has none. Only the first three rows are
            // compared, in row order.
            var status = Rows().Select(row => row.OfType<Label>().First(l => l.Text == "\uFFE4").TextColor).ToList();
            Assert.Equal(new[] { Color.Green, Color.Blue, Color.Red }, status.Take(3));
            // The scroll and show outputs are joined so that one Contains covers both; what is
            // checked is the row count after the scroll.
            Assert.Contains("ListView: 16 rows", phone.Do("scroll ListView") + phone.Do("show"));
            Assert.Contains("[popup] PopUp", phone.Do("tap Cod QR 1") + phone.Do("show"));
        }

        [Fact]
        public void J22_check_ins_page_on_scrolling_with_the_class_name_or_the_no_class_text()
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn();

            // Check-ins page in at 15 rows and reach 20 after one scroll.
            phone.Do("tap CheckinsTile");
            var screen = phone.Do("show");

            Assert.Contains("ListView: 15 rows", screen);
            // A check-in without a class shows the no-booking text in place of a class name.
            Assert.Contains("[1] Label: Curs: fără rezervare", screen);
            Assert.Contains("[2] Label: Curs: Morning Yoga", screen);
            phone.Do("scroll ListView");
            Assert.Contains("ListView: 20 rows", phone.Do("show"));
        }

        [Fact]
        public void J23_payments_open_the_invoice_and_a_recurrent_payment_is_cancelled_after_Yes()
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn();
            // The token is read right after sign-in, so the expected invoice link carries exactly
            // the token the server issued.
            var token = server.State()["tokens"][0]["token"].ToString();

            phone.Do("tap MemberPaymentsTile");
            var screen = phone.Do("show");

            Assert.Contains("ListView: 15 rows", screen);
            // The invoice button hands the launcher a URL with the invoice id and the session
            // token.
            Assert.Contains("[launcher] https://portal.members-hub.example/v2/accounts/generate_invoice?invoice_id=INV-1-0001&token=" + token,
                phone.Do("tap Descarcă factura 1"));
            phone.Do("tap Plăți recurente");
            screen = phone.Do("show");
            Assert.Contains("ListView: 2 rows", screen);
            Assert.Contains("[1] Label: Online Classes Monthly", screen);
            // Cancelling asks for confirmation first; the server drops the payment only after Da.
            Assert.Contains("[alert] Anulează plata recurentă", phone.Do("tap Anulează plata recurentă 1"));
            Assert.Contains("[alert] Info: Plata recurentă pentru Online Classes Monthly a fost anulată. [OK]", phone.Do("tap Da"));
            phone.Do("tap OK");
            // Only id 101 is left on the server, so the cancelled payment was removed there and
            // not just hidden on screen.
            Assert.Equal(new[] { 101 }, server.State()["members"][0]["recurrent_payments"].AsArray().Select(r => (int)r["id"]));
            // Reopening the recurrent list fetches it again and shows one row without the
            // cancelled plan.
            phone.Do("tap Plăți recurente");
            screen = phone.Do("show");
            Assert.Contains("ListView: 1 row", screen);
            Assert.DoesNotContain("Online Classes Monthly", screen);
        }

        [Fact]
        public void J24_measurement_cards_show_the_members_values_and_a_tapped_card_opens()
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn();

            phone.Do("tap MeasurementsTile");
            var screen = phone.Do("show");

            Assert.Contains("ListView: 15 rows", screen);
            // The first card is a tappable Frame, and every listed value must appear as a label in
            // row 1.
            Assert.Contains("[1] Frame measurement:  [tap]", screen);
            foreach (var value in new[] { "61.0", "168", "118", "76", "21.6", "2100" })
                Assert.Contains("[1] Label: " + value, screen);
            // Selecting the first item opens a details alert that lists the measurement's fields.
            var opened = phone.Do("item ListView 1");
            Assert.Contains("[alert] Detalii: id: 1001", opened);
            Assert.Contains("weight: 61.0", opened);
            // The alert is dismissed before the list is scrolled to its 16th row.
            phone.Do("tap Ok");
            phone.Do("scroll ListView");
            Assert.Contains("ListView: 16 rows", phone.Do("show"));
        }

        [Fact]
        public void J25_the_user_manual_shows_the_help_page()
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn();

            // The side menu entry opens a page whose WebView points at the help article.
            phone.Do("menu user_manual");

            Assert.Contains("WebView UserManualWebView: https://help.example/support/solutions/articles/77000547231", phone.Do("show"));
        }

        [Fact]
        public void J26_offline_a_list_shown_before_comes_from_the_cache_and_sign_in_shows_the_toast()
        {
            using var server = new Server();
            // This phone is disposed before a second one is created for the case with no earlier
            // sign-in.
            using (var phone = TestPhone.SignedIn())
            {
                // Visiting the list online fills the cache; going back and turning the network off
                // makes the next open read from it.
                phone.Do("tap MembershipsTile");
                phone.Do("back");
                phone.Do("network off");

                // Offline, opening the list shows the connection toast and still lists the 15
                // cached rows.
                var screen = phone.Do("tap MembershipsTile") + phone.Do("show");

                Assert.Contains("[toast] Te rugăm să verifici conexiunea la internet.", screen);
                Assert.Contains("ListView: 15 rows", screen);
                Assert.Contains("[1] Label: Activ", screen);

                // Offline, the last member signed in gets in again with her own password alone.
                phone.Do("network on");
                // Logout happens while online; the network goes off only afterwards for the
                // offline sign-in attempts.
                phone.Do("menu logout");
                phone.Do("network off");
                // A password other than the one this phone signed in with does not reach MainPage
                // offline.
                Assert.DoesNotContain("[page] MainPage", phone.SignIn("ana@example.com", "ana54321"));
                Assert.Contains("[page] MainPage", phone.SignIn());
            }
            // A fresh phone that never signed in has nothing to fall back on offline, so tapping
            // Autentificare only shows the connection toast and stays on Login.
            using (var phone = new TestPhone())
            {
                phone.Do("network off");
                phone.Do("type EmailEntry ana@example.com");
                phone.Do("type PasswordEntry ana12345");

                var toast = phone.Do("tap Autentificare");

                Assert.Contains("[toast] Te rugăm să verifici conexiunea la internet.", toast);
                Assert.StartsWith("[page] Login", phone.Do("show"));
            }
        }

        [Fact]
        public void The_recurrent_payments_button_shows_only_when_the_dashboard_says_so()
        {
            // The seed's recurrent payments for the member are cleared, and the payments page must
            // then hide the recurrent payments button.
            using var server = new Server(seed => seed["members"][0]["recurrent_payments"].AsArray().Clear());
            using var phone = TestPhone.SignedIn();

            phone.Do("tap MemberPaymentsTile");
            var screen = phone.Do("show");

            Assert.Contains("ListView: 15 rows", screen);
            Assert.DoesNotContain("Plăți recurente", screen);
        }

        /// <summary>
        /// Scrolling to the last page loads it; scrolling on at its end asks for no page past it and adds nothing,
        /// so a list read to its end online reads to its end offline from the cache too.
        /// </summary>
        [Theory]
        [InlineData("MembershipsTile", 16)]
        [InlineData("CheckinsTile", 20)]
        [InlineData("MemberPaymentsTile", 16)]
        [InlineData("MeasurementsTile", 16)]
        public void Paging_stops_at_the_last_page(string tile, int total)
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn();
            phone.Do("tap " + tile);
            // One scroll reaches the last page: each total is the first 15 rows plus the
            // remainder, for example 15 + 5 = 20 for check-ins.
            phone.Do("scroll ListView");
            Assert.Contains($"ListView: {total} rows", phone.Do("show"));
            phone.Do("back");
            // The network goes off after going back, so the reopened list comes from the cache.
            phone.Do("network off");

            // Two scrolls past the end offline must neither crash nor change the count.
            var screen = phone.Do("tap " + tile) + phone.Do("scroll ListView") + phone.Do("scroll ListView") + phone.Do("show");

            Assert.DoesNotContain("[crash]", screen);
            Assert.Contains($"ListView: {total} rows", screen);
        }

        /// <summary>Offline, a page of a list that was never fetched signs out, as its first page does.</summary>
        [Theory]
        [InlineData("tap MembershipsTile", "", "ListView")]
        [InlineData("tap CheckinsTile", "", "ListView")]
        [InlineData("tap MemberPaymentsTile", "", "ListView")]
        [InlineData("tap MeasurementsTile", "", "ListView")]
        [InlineData("menu notifications", "", "ListView")]
        [InlineData("tap SchedulersButton", "", "CalendarView")]
        [InlineData("tap TrainingVideosButton", "", "TrainingVideoCategoryView")]
        [InlineData("tap TrainingVideosButton", "item ListView 1", "TrainingVideoView")]
        public void Offline_scrolling_to_a_page_never_fetched_goes_back_to_sign_in(string open, string then, string list)
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn();
            phone.Do(open);
            // Some lists need a second step, such as opening the first video category, before the
            // list to scroll is on screen.
            if (then != "")
                phone.Do(then);
            // The network goes off only after the first page was fetched online, so the scroll
            // asks for a page that was never cached.
            phone.Do("network off");

            var screen = phone.Do("scroll " + list);

            Assert.DoesNotContain("[crash]", screen);
            // A session-expired toast and the Login page are expected, with no crash.
            Assert.Contains("[toast] Sesiunea a expirat. Te rugăm să te autentifici din nou.", screen);
            Assert.Contains("[page] Login", screen);
        }

        /// <summary>A reload refused by the server (it no longer knows the token) signs out.</summary>
        [Theory]
        [InlineData("tap QrCodeButton", "refresh qr_code_list")]
        [InlineData("tap TrainingVideosButton\nitem ListView 1", "refresh TrainingVideoView")]
        [InlineData("tap MemberPaymentsTile", "tap Plăți recurente")]
        public void A_reload_with_a_token_the_server_forgot_goes_back_to_sign_in(string open, string reload)
        {
            // This server is not in a using: it is disposed by hand once the screen is open, and a
            // new one starts from the seed without the phone's token.
            var first = new Server();
            using var phone = TestPhone.SignedIn();
            // open may hold several commands separated by newlines, and they run in order.
            foreach (var command in open.Split('\n'))
                phone.Do(command);
            first.Dispose();
            using var server = new Server();

            var screen = phone.Do(reload);

            Assert.DoesNotContain("[crash]", screen);
            Assert.Contains("[toast] Sesiunea a expirat. Te rugăm să te autentifici din nou.", screen);
            Assert.Contains("[page] Login", screen);
        }

        /// <summary>Offline, a list comes from the cache when it was fetched in the last day; without one the app signs out.</summary>
        [Fact]
        public void Offline_a_list_comes_from_the_cache_or_without_one_goes_back_to_sign_in()
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn();
            phone.Do("tap CheckinsTile");
            phone.Do("back");
            phone.Do("network off");

            var cached = phone.Do("tap CheckinsTile") + phone.Do("show");
            phone.Do("back");
            // Memberships were never opened in this session, so offline they have no cache and the
            // app signs out.
            var uncached = phone.Do("tap MembershipsTile") + phone.Do("show");

            Assert.Contains("[toast] Te rugăm să verifici conexiunea la internet.", cached);
            Assert.Contains("ListView: 15 rows", cached);
            Assert.Contains("[toast] Sesiunea a expirat. Te rugăm să te autentifici din nou.", uncached);
            Assert.Contains("[page] Login", uncached);
        }
    }
}
