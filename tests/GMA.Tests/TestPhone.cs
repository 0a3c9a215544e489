using System;
using System.IO;
using GMA.Droid;
using Xamarin.Forms.Platform.Phone;

namespace GMA.Tests
{
    /// <summary>
    /// The app started by its head (MainActivity) on a stand-in phone with a fresh data folder,
    /// deleted afterwards; Restart starts it again on the same folder, as the next start on a phone.
    /// </summary>
    public sealed class TestPhone : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "gma-test-phone-" + Guid.NewGuid().ToString("N"));

        public Phone Phone { get; private set; }

        /// <summary>What the phone printed while the app started.</summary>
        public string Started { get; private set; }

        public TestPhone() => Start();

        /// <summary>Does one typed command; what the phone printed for it.</summary>
        public string Do(string command) => Phone.Do(command);

        /// <summary>Types a member's email and password on Login and taps it; what the phone printed for the tap.</summary>
        public string SignIn(string email = "ana@example.com", string password = "ana12345")
        {
            Do("type EmailEntry " + email);
            Do("type PasswordEntry " + password);
            return Do("tap Autentificare");
        }

        /// <summary>A fresh phone on which the member has signed in.</summary>
        public static TestPhone SignedIn(string email = "ana@example.com", string password = "ana12345")
        {
            var phone = new TestPhone();
            phone.SignIn(email, password);
            return phone;
        }

        public void Restart()
        {
            Phone.Dispose();
            Start();
        }

        void Start()
        {
            Phone = new Phone(Folder);
            Started = Phone.Start(new MainActivity());
        }

        public void Dispose()
        {
            Phone.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
