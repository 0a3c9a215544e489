/*
 * Static state for one pending notification; ResetValue clears the flag and empties both texts.
 */
namespace GMA
{
    public static class NotificationModel
    {
        public static bool has_notification = false;
        public static string title = "";
        public static string body = "";

        public static void ResetValue()
        {
            has_notification = false;
            title = "";
            body = "";
        }
    }
}
