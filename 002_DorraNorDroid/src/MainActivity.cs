/*
 * Starts the Android app. It sets up Xamarin.Forms, registers the Android services that the shared
 * code requests from DependencyService, then loads the shared App.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using DorraNor.Droid.Notifications;
using DorraNor.Notifications;
using DorraNor.Droid.Providers;
using DorraNor.Providers;
using DorraNor.Droid.Services;
using DorraNor.Services;
using Xamarin.Forms;

namespace DorraNor.Droid
{
    /// <summary>
    /// Listing ScreenSize and Orientation makes the activity handle rotation itself instead of
    /// being recreated, so OnCreate does not run again when the phone turns.
    /// </summary>
    [Activity(Label = "DorraNor", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Forms must be initialised before LoadApplication.
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // The platform services that the shared code gets from DependencyService.
            DependencyService.Register<IPushNotificationService, AndroidPushNotificationService>();
            // Registrations come before LoadApplication so that App can already resolve them while
            // it is built.
            DependencyService.Register<ICallProvider, CallProvider>();
            DependencyService.Register<IImageResizerService, ImageResizerService>();

            LoadApplication(new App());
        }
    }
}
