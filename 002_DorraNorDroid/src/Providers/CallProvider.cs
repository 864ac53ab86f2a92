using Android.Content;
using Android.OS;
using DorraNor.Providers;

namespace DorraNor.Droid.Providers
{
    public class CallProvider : ICallProvider
    {
        public void MakeCall(string phoneNumber)
        {
            // The number is encoded, so a reserved character such as '#' stays part of it.
            var uri = Android.Net.Uri.Parse($"tel:{Android.Net.Uri.Encode(phoneNumber)}");
            var intent = new Intent(Intent.ActionView, uri);
            // NewTask is required because the activity is started from the application context
            // rather than an activity; without it StartActivity throws.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
            Android.App.Application.Context.StartActivity(intent);
        }
    }
}
