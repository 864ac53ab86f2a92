using System.Threading.Tasks;
using Plugin.Settings;
using RennoNia.Models.Enums;
using DorraNor.ApplicationModule;

namespace DorraNor.Notifications
{
    /// <summary>
    /// The platform part of push notifications; the Android head implements it.
    /// </summary>
    public interface IPushNotificationService
    {
        void RegisterPushNotifications();

        void SetBadgeNumber(int number);
    }

    /// <summary>
    /// Push registration state kept in the device settings.
    /// </summary>
    public static class PushNotificationService
    {
        public static void SetRegistrationStatus(PushNotificationRegistrationStatus status)
        {
            CrossSettings.Current.AddOrUpdateValue(Constants.PushNotificationRegistrationStatusKey, status.ToString());
        }

        public static bool HasInstallationId()
        {
            return !string.IsNullOrEmpty(CrossSettings.Current.GetValueOrDefault(Constants.NotificationHubInstallationIdKey, string.Empty));
        }

        public static void OnPushNotificationRegistrationDone(string error)
        {
            App.OnPushNotificationRegistrationDone(error);
        }
    }

    /// <summary>
    /// Uploads the device's push channel token to the push hub and records the outcome.
    /// </summary>
    public class PushNotificationRegistration
    {
        public static PushNotificationRegistration Instance { get; } = new PushNotificationRegistration();

        /// <summary>
        /// Returns the error text, empty on success.
        /// </summary>
        public async Task<string> RegisterDevice()
        {
            PushNotificationService.SetRegistrationStatus(PushNotificationRegistrationStatus.InProgress);
            var error = await new ApplicationContext().RegisterDeviceToAzureNH();
            CrossSettings.Current.AddOrUpdateValue(Constants.PushNotificationRegistrationErrorKey, error);
            PushNotificationService.SetRegistrationStatus(string.IsNullOrEmpty(error) ? PushNotificationRegistrationStatus.Successful : PushNotificationRegistrationStatus.Failed);
            return error;
        }
    }
}
