/*
 * Declares a contract for setting and reading a brightness factor as a float.
 */
namespace GMA.Helpers
{
    public interface IBrightnessService
    {
        void SetBrightness(float factor);
        float GetBrightness();
    }
}
