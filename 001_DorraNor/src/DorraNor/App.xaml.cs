using System;
using Plugin.Settings;
using RennoNia.Models.Enums;
using DorraNor.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // A signed-in user whose token is still valid goes straight to app setup.
            var settings = CrossSettings.Current;
            var tokenExpiry = settings.GetValueOrDefault(Constants.TokenExpiryDateTimeKey, DateTime.MinValue);
            var apiUrl = settings.GetValueOrDefault(Constants.apiUrlKey, string.Empty);
            var signedIn = !string.IsNullOrEmpty(settings.GetValueOrDefault(Constants.AccessTokenKey, string.Empty));
            MainPage = signedIn && tokenExpiry > DateTime.Now && !string.IsNullOrEmpty(apiUrl) ? (Page)new AppSetup() : new Login();
        }

        /// <summary>
        /// True when no company has signed in on this device yet; such a device starts with the
        /// default date culture and clock format until app setup sets the company's own.
        /// </summary>
        public static bool IsFreshInstall()
        {
            var settings = CrossSettings.Current;
            var freshInstall = string.IsNullOrEmpty(settings.GetValueOrDefault(Constants.CompanyKey, string.Empty));
            if (freshInstall)
            {
                settings.AddOrUpdateValue(Constants.DateCultureKey, DateCultures.AU);
                settings.AddOrUpdateValue(Constants.DisplayTimeFormatKey, DisplayTimeFormats.TwentyFourHour);
            }
            return freshInstall;
        }

        /// <summary>
        /// Tells the open page that push registration has finished; error is empty on success.
        /// </summary>
        public static void OnPushNotificationRegistrationDone(string error)
        {
            Device.BeginInvokeOnMainThread(() =>
                MessagingCenter.Send<Application, string>(Current, MessageTypes.PushNotificationRegistrationCompleted.ToString(), error));
        }
    }
}
