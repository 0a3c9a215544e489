using GMA.Helpers;
using Xamarin.Forms.Platform.Phone;

namespace GMA.Droid
{
    /// <summary>
    /// The brightness of the app's window, from 0 (dark) to 1 (full), as Android's
    /// WindowManager.LayoutParams.ScreenBrightness.
    /// </summary>
    public class BrightnessService : IBrightnessService
    {
        public void SetBrightness(float factor)
        {
            Phone.Current.Brightness = factor;
        }

        public float GetBrightness()
        {
            return Phone.Current.Brightness;
        }
    }
}
