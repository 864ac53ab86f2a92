/*
 * Stores each refreshed Firebase push token in settings and marks it as set but not uploaded. If
 * an installation id exists, the device is then registered on a background task. Otherwise
 * registration is reported done with a null error.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Firebase.Iid;
using Plugin.Settings;
using RennoNia.Models.Enums;
using DorraNor.Notifications;

namespace DorraNor.Droid.Notifications
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseIIDService : FirebaseInstanceIdService
    {
        public override void OnTokenRefresh()
        {
            var pushChannelToken = FirebaseInstanceId.Instance.Token;
            CrossSettings.Current.AddOrUpdateValue(Constants.PushChannelTokenKey, pushChannelToken);

            PushNotificationService.SetRegistrationStatus(PushNotificationRegistrationStatus.PushChannelTokenSetButNotUploaded);

            if (PushNotificationService.HasInstallationId())
                RegisterWithAzureNotificationHub();
            else
                PushNotificationService.OnPushNotificationRegistrationDone(null);
        }

        private void RegisterWithAzureNotificationHub()
        {
            // The registration is not awaited, so OnTokenRefresh returns at once and the result
            // arrives later, when the error from RegisterDevice is passed on.
            Task.Run(async () =>
            {
                var error = await PushNotificationRegistration.Instance.RegisterDevice();
                App.OnPushNotificationRegistrationDone(error);
            });
            
        }
    }
}
