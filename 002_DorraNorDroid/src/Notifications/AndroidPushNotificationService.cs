using System.Threading.Tasks;
using DorraNor.Notifications;

namespace DorraNor.Droid.Notifications
{
    /// <summary>
    /// Registers the device's Firebase token with the push hub again when the user asks from the
    /// profile page.
    /// </summary>
    public class AndroidPushNotificationService : IPushNotificationService
    {
        public void RegisterPushNotifications()
        {
            Task.Run(async () =>
            {
                var error = await PushNotificationRegistration.Instance.RegisterDevice();
                App.OnPushNotificationRegistrationDone(error);
            });
        }

        /// <summary>
        /// Android launchers show no badge count, so there is nothing to set.
        /// </summary>
        public void SetBadgeNumber(int number)
        {
        }
    }
}
