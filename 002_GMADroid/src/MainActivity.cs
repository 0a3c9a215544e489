using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Phone;
using GMA.Helpers;

namespace GMA.Droid
{
    /// <summary>
    /// The app's start, as the Android head's main activity: Forms on the phone, the head's services,
    /// then the app. Main starts it on a phone (stubs/Phone) that takes typed commands.
    /// </summary>
    public class MainActivity : FormsActivity
    {
        // The installed package's version name and code, as the Android manifest gives them.
        const string VersionName = "1.0";
        const string VersionCode = "1";

        protected override void OnCreate()
        {
            AppInfo.VersionString = VersionName;
            AppInfo.BuildString = VersionCode;
            Forms.Init(this);
            DependencyService.Register<IBrightnessService, BrightnessService>();
            LoadApplication(new App());
        }

        public static void Main(string[] args)
        {
            var data = Environment.GetEnvironmentVariable("GMA_PHONE_DATA");
            using (var phone = new Phone(string.IsNullOrEmpty(data) ? Path.Combine(Path.GetTempPath(), "gma-phone") : data))
                phone.Run(new MainActivity(), Console.In);
        }
    }
}
