/*
 * Covers the signed-out side of the app: first start, sign-in and its saved settings, the Login
 * language, password recovery, gym search, logout, push alerts and refused sign-ins, each against
 * a freshly started backend. Restart relaunches the app on the same phone, so tests use it to
 * check what survives a start, and Started holds what that start showed. SignIn is a helper that
 * asserts the sign-in lands on the Shell's home page.
 */
using System.Linq;
using GMA.Themes;
using Xunit;

namespace GMA.Tests
{
    /// <summary>Start, sign in, language, forgot password, find a gym, logout, push.</summary>
    public class SignInTests
    {
        /// <summary>
        /// Fails unless the sign-in output starts with the home page, not merely contains it.
        /// </summary>
        static void SignIn(TestPhone phone, string email, string password) =>
            Assert.StartsWith("[page] MainPage: Acasă", phone.SignIn(email, password));

        [Fact]
        public void J1_start_opens_Login_then_the_Shell_and_Login_again_once_the_server_forgets_the_token()
        {
            // This server is disposed partway through so that the app's stored token becomes
            // unknown.
            using var first = new Server();
            using var phone = new TestPhone();
            Assert.StartsWith("[page] Login", phone.Do("show"));
            SignIn(phone, "ana@example.com", "ana12345");

            // A restart with a token the server knows opens the Shell directly and greets the
            // member.
            phone.Restart();
            var shell = phone.Do("show");
            Assert.Contains("Label member_name: Bine ai venit, Ana", shell);
            Assert.Contains("[menu] Iron Temple Gym (gym_info)", shell);

            // Tokens live in the server's memory: a restarted server no longer knows it.
            first.Dispose();
            using var server = new Server();
            // With the new server, the stored token is refused at start and Login shows.
            phone.Restart();
            Assert.StartsWith("[page] Login", phone.Do("show"));
            // The refused token is gone, so the next start goes straight to Login.
            phone.Restart();
            // Started holds what the restart showed, and it must not include MainPage.
            Assert.DoesNotContain("MainPage", phone.Started);
        }

        [Fact]
        public void J2_sign_in_registers_the_phone_and_saved_credentials_fill_Login_at_the_next_start()
        {
            using var server = new Server();
            using var phone = new TestPhone();

            phone.Do("type EmailEntry ana@example.com");
            // Typing the email looks up the member's gyms and fills the picker, with the first gym
            // shown as chosen.
            Assert.Contains("Picker GymName: Iron Temple Gym [Iron Temple Gym | FitZone Bucharest]", phone.Do("show"));
            phone.Do("type PasswordEntry ana12345");
            // The eye icon switches the password between plain and masked text.
            phone.Do("tap ShowPasswordIcon");
            Assert.Contains("Entry PasswordEntry: ana12345", phone.Do("show"));
            phone.Do("tap ShowPasswordIcon");
            Assert.Contains("Entry PasswordEntry: ••••••••", phone.Do("show"));
            Assert.StartsWith("[page] MainPage: Acasă", phone.Do("tap Autentificare"));
            var ana = server.State()["members"].AsArray().First(m => (int)m["id"] == 1);
            // Sign-in registers exactly one device for the member, of Android type, and a token on
            // the server.
            Assert.Equal("Android", (string)ana["devices"].AsArray().Single()["mobile_type"]);
            Assert.Contains(server.State()["tokens"].AsArray(), t => (int)t["member_id"] == 1);

            // With Save credentials ticked, logout and restart leave Login filled with the email
            // and the masked password.
            phone.Do("menu logout");
            phone.Restart();
            var login = phone.Do("show");
            Assert.Contains("Entry EmailEntry: ana@example.com", login);
            Assert.Contains("Entry PasswordEntry: ••••••••", login);

            // Unticked, the next start leaves the fields empty.
            phone.Do("toggle SaveCredentials");
            phone.Do("tap Autentificare");
            phone.Do("menu logout");
            phone.Restart();
            login = phone.Do("show");
            // The placeholder shows, so the email field is empty.
            Assert.Contains("Entry EmailEntry: (Email)", login);
            Assert.Contains("CheckBox SaveCredentials: off", login);
        }

        [Fact]
        public void J3_English_on_Login_is_kept_at_the_next_start()
        {
            using var server = new Server();
            using var phone = new TestPhone();

            // The language button switches Login to English at once, and the choice survives a
            // restart.
            phone.Do("tap Engleză");
            var login = phone.Do("show");
            Assert.Contains("Entry PasswordEntry: (Password)", login);
            Assert.Contains("Label: Remember me", login);

            phone.Restart();
            Assert.Contains("Entry PasswordEntry: (Password)", phone.Do("show"));
        }

        [Fact]
        public void J4_forgot_password_sends_the_reset_link_for_the_first_gym_and_returns_to_Login()
        {
            using var server = new Server();
            using var phone = new TestPhone();

            phone.Do("tap Ai uitat parola?");
            // Offline the gyms can't be looked up: the picker stays hidden.
            phone.Do("network off");
            // Typing the email offline must not crash.
            Assert.DoesNotContain("[crash]", phone.Do("type RecoverEmailEntry ana@example.com"));
            phone.Do("network on");
            // The email is retyped online so that the gym lookup runs with the network up.
            phone.Do("type RecoverEmailEntry ana@example.co");
            phone.Do("type RecoverEmailEntry ana@example.com");
            Assert.Contains("Picker GymName: Iron Temple Gym [Iron Temple Gym | FitZone Bucharest]", phone.Do("show"));
            // The reset sends the link, shows the confirmation and returns to Login.
            var reset = phone.Do("tap Resetează parola");
            Assert.Contains("[alert] Info: Ți-am trimis pe email un link pentru resetarea parolei. [Ok]", reset);
            Assert.Contains("[page] Login", reset);
        }

        [Fact]
        public void J5_find_a_gym_lists_gyms_from_three_letters_and_opens_the_lead_page()
        {
            using var server = new Server();
            using var phone = new TestPhone();

            phone.Do("tap Nu ai cont? Devino membru");
            // Autentificare on the find-a-gym page leads back to Login.
            Assert.StartsWith("[page] Login", phone.Do("tap Autentificare"));
            phone.Do("tap Nu ai cont? Devino membru");
            // Two letters list no gyms; three letters list the matching ones.
            phone.Do("type searchBar cl");
            Assert.Contains("ListView GymList: 0 rows", phone.Do("show"));
            phone.Do("type searchBar fit");
            var gyms = phone.Do("show");
            Assert.Contains("[1] Label: FitZone Bucharest", gyms);
            Assert.Contains("[2] Label: Aqua Fit Center", gyms);

            // The second gym's button opens that gym's lead form in a WebView.
            phone.Do("tap Devino membru 2");
            Assert.Contains("WebView BecomeMemberView: https://aquafit.clubhost.example/leads/new?mobile_app=true", phone.Do("show"));
        }

        [Fact]
        public void J6_logout_removes_the_player_and_the_token_and_brings_back_the_light_theme()
        {
            using var server = new Server();
            using var phone = new TestPhone();
            SignIn(phone, "ana@example.com", "ana12345");
            phone.Do("menu user_profile");
            // The dark theme is picked first so that logout can be shown to restore the light one.
            phone.Do("pick ThemePicker Mod întunecat");
            Assert.IsType<DarkTheme>(Xamarin.Forms.Application.Current.Resources.MergedDictionaries.Single());

            // Logout shows its own page, then Login.
            Assert.StartsWith("[page] Logout", phone.Do("menu logout"));
            Assert.StartsWith("[page] Login", phone.Do("show"));
            // remove_player is only answered for a token the server knows.
            Assert.Empty(server.State()["members"].AsArray().First(m => (int)m["id"] == 1)["devices"].AsArray());
            // Logout resets the theme to the light one.
            Assert.IsType<LightTheme>(Xamarin.Forms.Application.Current.Resources.MergedDictionaries.Single());

            // With the token gone, a restart stays on Login.
            phone.Restart();
            Assert.StartsWith("[page] Login", phone.Do("show"));
        }

        [Fact]
        public void J15_a_cancelled_push_shows_again_in_the_next_Shell_until_Ok()
        {
            using var server = new Server();
            using var phone = new TestPhone();
            SignIn(phone, "ana@example.com", "ana12345");

            // A pushed notification appears as an alert with OK and Anulează.
            Assert.Contains("[alert] Orar nou: Yoga mutat la 18 [OK] [Anulează]", phone.Do("push Orar nou|Yoga mutat la 18"));
            phone.Do("tap Anulează");

            // Once cancelled, it shows again at the next start; after Ok it no longer shows.
            phone.Restart();
            Assert.Contains("[alert] Orar nou: Yoga mutat la 18 [Ok] [Anulează]", phone.Started);
            phone.Do("tap Ok");

            phone.Restart();
            Assert.DoesNotContain("[alert]", phone.Started);
        }

        [Fact]
        public void Refusals_wrong_password_locked_device_unknown_email()
        {
            using var server = new Server();
            using var phone = new TestPhone();

            // A wrong password: the login error, the password field emptied.
            phone.Do("type EmailEntry ana@example.com");
            phone.Do("type PasswordEntry wrong123");
            phone.Do("tap Autentificare");
            var login = phone.Do("show");
            Assert.Contains("Label LoginFailed: Emailul sau parola sunt incorecte.", login);
            Assert.Contains("Entry PasswordEntry: (Parolă)", login);

            // A member locked to another device: the device-locked alert, no sign-in.
            phone.Do("type EmailEntry bogdan@example.com");
            phone.Do("type PasswordEntry bogdan123");
            Assert.Contains("[alert] Dispozitiv blocat: Contul tău este deja folosit pe alt dispozitiv.", phone.Do("tap Autentificare"));
            // After the alert is cancelled, the same reason stays under the form.
            phone.Do("tap Anulează");
            Assert.Contains("Label LoginFailed: Contul tău este deja folosit pe alt dispozitiv.", phone.Do("show"));
            // Neither refusal left a token on the server.
            Assert.Empty(server.State()["tokens"].AsArray());

            // An email no gym knows: the email-not-found text on the forgot password page.
            phone.Do("tap Ai uitat parola?");
            phone.Do("type RecoverEmailEntry nobody@example.com");
            phone.Do("tap Resetează parola");
            // The not-found text shows on the recovery page itself.
            Assert.Contains("Label MessageLabel: Nu există niciun cont cu această adresă de email.", phone.Do("show"));
        }
    }
}
