namespace GMA.Helpers
{
    /// <summary>
    /// Values shared across the app. BASE_PATH is the base of every RESTApi URL; the environment
    /// variable GMA_BASE_PATH, when set, points it at another server.
    /// </summary>
    public static class Constants
    {
        public static readonly string BASE_PATH = System.Environment.GetEnvironmentVariable("GMA_BASE_PATH") ?? "https://portal.backend.example/";
    }
}
