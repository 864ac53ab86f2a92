/*
 * Shows the user's profile page, binding it to one UserProfileViewModel that loads the profile and
 * handles logout. While the page is visible it listens for push notification registration results
 * and passes them to the view model on the main thread. On Android a button switches a stored
 * camera plugin setting, and its caption follows that setting.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorraNor.Services;
using DorraNor.ViewModels.Account;
using Xamarin.Essentials;

namespace DorraNor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Profile : ContentPage
    {

        /// <summary>
        /// Created once in the constructor and used as the binding context, so every handler here
        /// updates what the page shows.
        /// </summary>
        private readonly UserProfileViewModel userProfileViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="Profile"/> class.
        /// </summary>
        public Profile()
        {
            InitializeComponent();

            this.userProfileViewModel = new UserProfileViewModel();

            this.BindingContext = this.userProfileViewModel;
        }

        /// <summary>
        /// Called when [appearing].
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            NavigationService.SetShellTitle(this, "Profile");

            // Paired with DisposeSubscriptions in OnDisappearing, so the listener is active only
            // while the page is on screen.
            this.RegisterSubscriptions();

            var mediaPlugin = this.GetXamarinMediaPlugin();
            // Refreshes the caption from the stored setting each time the page appears.
            this.SetChangeMediaPluginButtonText(mediaPlugin);

            // Called after subscribing, so a registration result arriving during the profile load
            // still reaches the view model.
            this.userProfileViewModel.GetUserProfile();
        }

        /// <summary>
        /// Called when [disappearing].
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            this.DisposeSubscriptions();
        }

        /// <summary>
        /// Registers the subscriptions.
        /// </summary>
        private void RegisterSubscriptions()
        {

            // Push Notification;
            MessagingCenter.Subscribe<Application, string>(this, RennoNia.Models.Enums.MessageTypes.PushNotificationRegistrationCompleted.ToString(),
                (app, error) =>
                {

                    // The message may be sent from a background thread, so view model updates are
                    // moved to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Clear messages
                        this.userProfileViewModel.ClearMessage();

                        // Show error message if present
                        if (!string.IsNullOrEmpty(error))
                        {
                            // An old message is always cleared first, and only a non-empty error
                            // replaces it.
                            this.userProfileViewModel.SetMessage(error, true);
                        }

                        // Notify view it should refresh registration status
                        this.userProfileViewModel.SetPushNotificationRegistration();

                    });

                });
        }

        /// <summary>
        /// Disposes the subscriptions.
        /// </summary>
        private void DisposeSubscriptions()
        {
            // Push Notification;
            MessagingCenter.Unsubscribe<Application, string>(this, RennoNia.Models.Enums.MessageTypes.PushNotificationRegistrationCompleted.ToString());
        }

        /// <summary>
        /// Handles the Clicked event of the btnLogOut control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void btnLogOut_Clicked(object sender, EventArgs e)
        {
            var result = await DisplayAlert(
                "Log Out",
                "Please confirm that you want to log out.  Once you have logged out you will not be able to use the app again until you log in with your Username, Password and Company identifier.",
                "Log Out",
                "Cancel");

            // Cancel gives false, which leaves the user logged in.
            if (result)
            {
                this.userProfileViewModel.LogOut();
            }
        }

        private void btnChangeMediaPlugin_Clicked(object sender, EventArgs e)
        {
            var currentPlugin = GetXamarinMediaPlugin();
            // Toggles the stored value. If it equals the Essentials constant it becomes null, and
            // any other value, including the empty default, becomes the constant.
            string newPlugin = (currentPlugin == Constants.XamarinEssentialsMediaPlugin) ? null : Constants.XamarinEssentialsMediaPlugin;
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue(Constants.XamarinMediaPluginKey, newPlugin);
            // Uses the value just written rather than reading the setting again.
            SetChangeMediaPluginButtonText(newPlugin);
        }

        private string GetXamarinMediaPlugin()
        {
            // An unset key returns an empty string, which falls into the non-Essentials case
            // above.
            return Plugin.Settings.CrossSettings.Current.GetValueOrDefault(Constants.XamarinMediaPluginKey, string.Empty);
        }

        private void SetChangeMediaPluginButtonText(string mediaPlugin)
        {
            // The caption is still set on other platforms, but the button only shows on Android.
            btnChangeMediaPlugin.IsVisible = (DeviceInfo.Platform == DevicePlatform.Android);
            btnChangeMediaPlugin.Text = (mediaPlugin == Constants.XamarinEssentialsMediaPlugin) ? "Switch to Old Camera Plugin" : "Switch to New Camera Plugin";
        }
    }
}
