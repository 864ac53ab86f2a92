using Android.App;
using Firebase.Messaging;
using RennoNia.Models.Enums;
using Xamarin.Forms;

namespace DorraNor.Droid.Notifications
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseMessageService : FirebaseMessagingService
    {
        /// <summary>
        /// A push message that arrives while the app is open tells the pages on the main thread,
        /// where the Shifts tab reloads its list.
        /// </summary>
        public override void OnMessageReceived(RemoteMessage message)
        {
            Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(Xamarin.Forms.Application.Current, MessageTypes.ForegroundPushNotificationReceived.ToString()));
        }
    }
}
