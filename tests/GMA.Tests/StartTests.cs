/*
 * Checks that the app, started on an empty data folder, opens on Login with its controls labelled
 * in Romanian.
 */
using Xunit;

namespace GMA.Tests
{
    public class StartTests
    {
        [Fact]
        public void A_fresh_phone_starts_at_Login_in_Romanian()
        {
            using var phone = new TestPhone();

            var screen = phone.Do("show");

            Assert.StartsWith("[page] Login", screen);
            // Each string must appear verbatim in the printed screen; "on" means SaveCredentials
            // starts checked.
            foreach (var field in new[] { "Entry EmailEntry: (Email)", "Entry PasswordEntry: (Parolă)", "Image ShowPasswordIcon",
                "CheckBox SaveCredentials: on", "Label LoginFailed", "Button: Autentificare" })
                Assert.Contains(field, screen);
            // The gym picker shows once an email has found gyms.
            Assert.DoesNotContain("GymName", screen);
        }
    }
}
