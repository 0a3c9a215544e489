/*
 * Checks the profile, password change, notifications and QR code screens of the signed-in app
 * against a fresh backend per test, and reads the backend's state afterwards to confirm what was
 * sent. Member finds a member by id in that state, and Now gives the current Unix second. The QR
 * tests record the second before a tap and after it. Draws then regenerates the expected PNG with
 * QRCoder for each second in that window and compares the bytes with the popup's image, so a
 * timestamp inside the payload matches without the exact instant being known.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GMA.Themes;
using OneSignalSDK.Xamarin;
using QRCoder;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace GMA.Tests
{
    /// <summary>
    /// Tests sign in as the seeded members with ids 5 and 1 and read those members back from the
    /// server.
    /// </summary>
    public class ProfileTests
    {
        /// <summary>
        /// Single throws unless exactly one member has that id, so a missing or duplicated id fails
        /// the test.
        /// </summary>
        static System.Text.Json.Nodes.JsonNode Member(Server server, int id) =>
            server.State()["members"].AsArray().Single(m => (int)m["id"] == id);

        /// <summary>
        /// Seconds since the Unix epoch on the local clock, used as the inclusive bounds of the
        /// window in which a QR was drawn.
        /// </summary>
        static long Now => DateTimeOffset.Now.ToUnixTimeSeconds();

        /// <summary>The open popup's QR image.</summary>
        static ImageSource QrImage() => PopupNavigation.Instance.PopupStack.Last().FindByName<Image>("Logo").Source;

        /// <summary>
        /// Whether the image is QRCoder's (level H, 20 pixels a module, quiet zones) for the payload
        /// <paramref name="format"/> with one of the seconds from..to.
        /// </summary>
        static bool Draws(ImageSource image, string format, long from, long to)
        {
            // The shown image's stream is copied whole into memory so its bytes can be compared
            // with each candidate.
            using var shown = new MemoryStream();
            ((StreamImageSource)image).Stream(CancellationToken.None).Result.CopyTo(shown);
            // Tries every second from `from` to `to` inclusive, (to - from) + 1 candidates; from
            // 100 to 102 gives 100, 101 and 102. Each second fills the {0} in the format, is
            // encoded at level H and is rendered at 20 pixels a module with quiet zones. A
            // byte-for-byte match with any candidate returns true, and a format without {0}
            // matches at any second.
            return Enumerable.Range(0, (int)(to - from) + 1).Any(second => new PngByteQRCode(new QRCodeGenerator()
                .CreateQrCode(string.Format(format, from + second), QRCodeGenerator.ECCLevel.H)).GetGraphic(20, drawQuietZones: true).SequenceEqual(shown.ToArray()));
        }

        [Fact]
        public void J12_Profile_shows_the_member_sends_changes_keeps_push_and_theme_and_deletes_the_account()
        {
            using var server = new Server();
            // Signs in as member 5, whose seeded profile the fields below show.
            using var phone = TestPhone.SignedIn("dan@example.com", "dan12345");
            phone.Do("menu user_profile");

            var screen = phone.Do("show");
            foreach (var field in new[] { "Label FirstName: Dan", "Label LastName: Marin", "Label Email: dan@example.com", "Label Sex: Masculin",
                "DatePicker Birthdate: 1979-07-19", "Switch AllowEmailNotifications: on", "Switch AllowPushNotifications: on",
                "Switch AllowSmsNotifications: off", "Picker ThemePicker: Mod luminos", "Button DownloadContract: Descarcă contractul" })
                Assert.Contains(field, screen);

            // Each change reaches the server as it is made: the new birthdate and the flipped
            // switches are read back with no save step in between.
            phone.Do("date Birthdate 1980-02-03");
            phone.Do("toggle AllowEmailNotifications");
            phone.Do("toggle AllowPushNotifications");
            phone.Do("toggle AllowSmsNotifications");
            var dan = Member(server, 5);
            Assert.Equal("1980-02-03", (string)dan["birthdate"]);
            Assert.Equal((false, false, true), ((bool)dan["email_notifications"], (bool)dan["push_notifications"], (bool)dan["sms_notifications"]));
            // Turning push off in the profile also turns it off in OneSignal.
            Assert.False(OneSignal.Default.PushEnabled);

            // Finds this member's own session token so that both links can be checked with it.
            var token = (string)server.State()["tokens"].AsArray().Single(t => (int)t["member_id"] == 5)["token"];
            Assert.Contains("[launcher] https://portal.example/v2/accounts/generate_pdf_contract?token=" + token, phone.Do("tap DownloadContract"));
            Assert.Contains("[browser] https://portal.example/green_cards?access_token=" + token, phone.Do("tap Certificat verde"));

            // Picking the dark theme reports MainPage again and leaves exactly one merged resource
            // dictionary, the dark theme.
            Assert.Contains("[page] MainPage", phone.Do("pick ThemePicker Mod întunecat"));
            Assert.IsType<DarkTheme>(Application.Current.Resources.MergedDictionaries.Single());

            // After a restart, both the theme choice and the push choice are still applied.
            phone.Restart();
            Assert.IsType<DarkTheme>(Application.Current.Resources.MergedDictionaries.Single());
            Assert.False(OneSignal.Default.PushEnabled);

            phone.Do("menu user_profile");
            Assert.Contains("[alert] Șterge contul", phone.Do("tap delete_portal_button"));
            // The server's message is read on the profile before Login opens.
            var deleted = phone.Do("tap Da");
            Assert.Contains("[alert] Info: Contul tău a fost șters. [OK]", deleted);
            Assert.DoesNotContain("[page] Login", deleted);
            // The server marks the member deleted, and after OK the same credentials are refused
            // at Login.
            Assert.True((bool)Member(server, 5)["deleted"]);
            Assert.Contains("[page] Login", phone.Do("tap OK"));
            phone.Do("type EmailEntry dan@example.com");
            phone.Do("type PasswordEntry dan12345");
            phone.Do("tap Autentificare");
            Assert.Contains("Label LoginFailed: Emailul sau parola sunt incorecte.", phone.Do("show"));
        }

        [Fact]
        public void J13_Change_password_sets_the_new_one_on_the_server_and_leads_to_Login()
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn("dan@example.com", "dan12345");
            phone.Do("menu user_profile");
            // The profile button opens the password page, whose submit button has the same label
            // and is tapped below.
            Assert.Contains("[page] UpdatePassword", phone.Do("tap Schimbă parola"));

            phone.Do("type Password nou12345");
            phone.Do("type PasswordConfirmation nou12345");
            var shown = phone.Do("tap Schimbă parola");

            Assert.Contains("[alert] Info: Parola a fost schimbată. Te rugăm să te autentifici cu noua parolă. [OK]", shown);
            Assert.DoesNotContain("[page] Login", shown);
            // The server now stores the new password; the old one is refused at Login and the new
            // one signs in.
            Assert.Equal("nou12345", (string)Member(server, 5)["password"]);
            Assert.Contains("[page] Login", phone.Do("tap OK"));
            phone.Do("type PasswordEntry dan12345");
            phone.Do("tap Autentificare");
            Assert.Contains("Label LoginFailed: Emailul sau parola sunt incorecte.", phone.Do("show"));
            phone.Do("type PasswordEntry nou12345");
            Assert.Contains("[page] MainPage", phone.Do("tap Autentificare"));
        }

        [Fact]
        public void J14_Notifications_first_page_next_page_at_the_end_and_pull_to_refresh()
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn("ana@example.com", "ana12345");
            phone.Do("menu notifications");

            var screen = phone.Do("show");
            Assert.Contains("ListView: 15 rows", screen);
            Assert.Contains("[1] Label: Your membership expires in 5 days.", screen);
            phone.Do("scroll ListView");
            // One scroll adds the next page, taking 15 rows to 18; a pull to refresh reloads from
            // the first page, back to 15.
            Assert.Contains("ListView: 18 rows", phone.Do("show"));
            phone.Do("refresh ListView");
            Assert.Contains("ListView: 15 rows", phone.Do("show"));
        }

        [Fact]
        public void J16_QR_code_lists_the_codes_draws_the_chosen_one_on_the_timer_and_sets_the_brightness()
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn("ana@example.com", "ana12345");
            // Opening the QR screen sets the brightness to 0.5, and going back sets it to 0.4.
            Assert.Contains("[brightness] 0.5", phone.Do("tap QrCodeButton"));

            var screen = phone.Do("show");
            foreach (var line in new[] { "Label name: Ana Popescu", "ListView qr_code_list: 3 rows", "[1] Label: Abonament: Monthly Unlimited",
                "[3] Label: Curs: Morning Yoga" })
                Assert.Contains(line, screen);
            // The window's lower bound is taken before the tap and its upper bound after the image
            // is read.
            var from = Now;
            phone.Do("tap Cod QR 1");
            var first = QrImage();
            Assert.Contains("[popup] PopUp", phone.Do("show"));
            Assert.True(Draws(first, "MB-1-1100<time>{0}", from, Now));
            // After 4 seconds the timer has replaced the image with a new ImageSource whose second
            // is no earlier than from + 3, so it is a fresh drawing and not the first image again.
            Thread.Sleep(4000);
            Assert.NotSame(first, QrImage());
            Assert.True(Draws(QrImage(), "MB-1-1100<time>{0}", from + 3, Now));

            // The popup's Image view is kept so its source can still be watched after the popup
            // closes.
            var logo = PopupNavigation.Instance.PopupStack.Last().FindByName<Image>("Logo");
            var shown = logo.Source;
            // Closing returns to the QR page and empties the popup stack.
            Assert.StartsWith("[page] QrCode", phone.Do("tap Închide"));
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            // A closed popup is redrawn no more.
            Thread.Sleep(4000);
            Assert.Same(shown, logo.Source);
            Assert.Contains("[brightness] 0.4", phone.Do("back"));
        }

        [Fact]
        public void Password_checks_tell_missing_emptied_and_different_passwords_before_any_call()
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn("dan@example.com", "dan12345");
            phone.Do("menu user_profile");
            phone.Do("tap Schimbă parola");

            // With both fields empty the missing-password message comes first; with only the first
            // field filled, the mismatch message follows because the confirmation is empty.
            Assert.Contains("[alert] Info: Te rugăm să introduci parola. [OK]", phone.Do("tap Schimbă parola"));
            phone.Do("tap OK");
            phone.Do("type Password abc12345");
            Assert.Contains("[alert] Info: Parolele nu se potrivesc. [OK]", phone.Do("tap Schimbă parola"));
            phone.Do("tap OK");
            phone.Do("type PasswordConfirmation abc12346");
            Assert.Contains("[alert] Info: Parolele nu se potrivesc. [OK]", phone.Do("tap Schimbă parola"));
            phone.Do("tap OK");
            // None of these attempts changed the password on the server.
            Assert.Equal("dan12345", (string)Member(server, 5)["password"]);

            // Emptied entries are missing ones too.
            phone.Do("type Password");
            phone.Do("type PasswordConfirmation");
            Assert.Contains("[alert] Info: Te rugăm să introduci parola. [OK]", phone.Do("tap Schimbă parola"));
            Assert.Equal("dan12345", (string)Member(server, 5)["password"]);
            phone.Do("tap OK");
            // After the alert is dismissed the form stays on the password page.
            Assert.StartsWith("[page] UpdatePassword", phone.Do("show"));
        }

        [Theory]
        [InlineData(false, false, 1, "MB-1-1100", false)]
        [InlineData(false, true, 1, "MB-1-1100<account_id>7", false)]
        [InlineData(true, true, 1, "MB-1-1100<time>{0}<account_id>7", true)]
        // A class's code is drawn with the time but never redrawn.
        [InlineData(true, false, 3, "calendar_id=108&member_id=1<time>{0}", false)]
        public void QR_payload_is_the_code_then_the_time_when_the_gym_times_it_then_the_associated_account(
            bool timer, bool associated, int row, string payload, bool redrawn)
        {
            // The gym's timer flag and the member's associated-account flag come from the inline
            // data and shape the payload.
            using var server = new Server(seed =>
            {
                seed["gyms"][0]["set_timer_on_qr"] = timer;
                seed["members"][0]["has_associated_account"] = associated;
            });
            using var phone = TestPhone.SignedIn("ana@example.com", "ana12345");
            phone.Do("tap QrCodeButton");

            var from = Now;
            // Row 1 is the membership code and row 3 the class code.
            phone.Do("tap Cod QR " + row);
            var first = QrImage();
            Assert.True(Draws(first, payload, from, Now));
            Thread.Sleep(4000);
            // A redraw means a different ImageSource object after 4 seconds; among the four cases,
            // only the timed membership code is redrawn.
            Assert.Equal(redrawn, !ReferenceEquals(first, QrImage()));
        }
    }
}
