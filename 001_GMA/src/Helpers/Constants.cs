namespace GMA.Helpers
{
    /// <summary>
    /// Values shared across the app; changing them affects every caller at build time.
    /// </summary>
    public static class Constants
    {
        public const string BASE_PATH = "https://portal.backend.example/";
    }
}
