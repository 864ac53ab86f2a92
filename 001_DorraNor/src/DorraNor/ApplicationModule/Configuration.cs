using Plugin.Settings;

namespace DorraNor.ApplicationModule
{
    /// <summary>
    /// Where the company lookup lives; the "BaseUrl" setting points it at another server.
    /// </summary>
    public static class Configuration
    {
        public const string BaseUrlKey = "BaseUrl";

        public static string baseUrl => CrossSettings.Current.GetValueOrDefault(BaseUrlKey, "http://127.0.0.1:5080");

        public static string AppBuildVersion => typeof(Configuration).Assembly.GetName().Version?.ToString();
    }
}
