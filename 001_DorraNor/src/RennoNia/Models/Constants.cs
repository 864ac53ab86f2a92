namespace RennoNia.Models
{
    /// <summary>
    /// Formats shared by the app and the server.
    /// </summary>
    public static class Constants
    {
        public const string TimeSpanFormatHHmm = @"hh\:mm";
        public const string DefaultCulture = "en-AU";
        public const string DefaultDateTimeFormat = "dd/MM/yyyy HH:mm:ss";
        public const string InternationalDateFormat = "yyyy-MM-dd";
    }
}
