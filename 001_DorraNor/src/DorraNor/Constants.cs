namespace DorraNor
{
    /// <summary>
    /// Keys of the values kept in the device settings, and the app's fixed formats and texts.
    /// </summary>
    public static class Constants
    {
        #region Setting keys

        public const string apiUrlKey = "apiUrl";
        public const string AccessTokenKey = "AccessToken";
        public const string TokenExpiryDateTimeKey = "TokenExpiryDateTime";
        public const string EmployeeIDKey = "EmployeeID";
        public const string CompanyKey = "Company";
        public const string NotificationHubInstallationIdKey = "NotificationHubInstallationId";
        public const string PushNotificationRegistrationStatusKey = "PushNotificationRegistrationStatus";
        public const string PushNotificationRegistrationErrorKey = "PushNotificationRegistrationError";
        public const string PushChannelTokenKey = "PushChannelToken";
        public const string IOSDeviceTokenKey = "IOSDeviceToken";
        public const string XamarinMediaPluginKey = "XamarinMediaPlugin";
        public const string AppSetupLastUpdatedUTCKey = "AppSetupLastUpdatedUTC";
        public const string DateCultureKey = "DateCulture";
        public const string DisplayTimeFormatKey = "DisplayTimeFormat";

        #endregion

        /// <summary>
        /// The value of XamarinMediaPluginKey that picks the Essentials MediaPicker.
        /// </summary>
        public const string XamarinEssentialsMediaPlugin = "XamarinEssentials";

        /// <summary>
        /// The resource key that the pages read as a dynamic resource; app setup replaces its colour.
        /// </summary>
        public const string AppThemePrimaryColourKey = "colorPrimary";

        public const string DefaultDateTimeFormat = RennoNia.Models.Constants.DefaultDateTimeFormat;
        public const string DefaultTimeFormat = "HH:mm";
        public const string InternationalDateFormat = RennoNia.Models.Constants.InternationalDateFormat;

        public const string NoNetworkMessage = "Network connection is required.";
        public const string EmailRegex = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
    }
}
