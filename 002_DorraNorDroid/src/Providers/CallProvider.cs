using Android.Content;
using Android.OS;
using DorraNor.Providers;

namespace DorraNor.Droid.Providers
{
    public class CallProvider : ICallProvider
    {
        public void MakeCall(string phoneNumber)
        {
            // The number is inserted unescaped into the tel URI.
            var uri = Android.Net.Uri.Parse($"tel:{phoneNumber}");
            var intent = new Intent(Intent.ActionView, uri);
            // NewTask is required because the activity is started from the application context
            // rather than an activity; without it StartActivity throws.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
            Android.App.Application.Context.StartActivity(intent);
        }
    }
}
