/*
 * Holds one version string for the Android app and one for the iOS app.
 */
namespace GMA.Models
{
    public class GmaAppVersions
    {
        public string android_app { get; set; }
        public string ios_app { get; set; }
    }
}
