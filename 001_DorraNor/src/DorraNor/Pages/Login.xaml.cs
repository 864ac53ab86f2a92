/*
 * Login screen that hides the navigation bar, binds to its own LoginViewModel and, while visible,
 * waits for word that push-notification registration has finished. When that message arrives it
 * clears any shown message, shows a warning if an error came back, and enables login either way.
 * The subscription is added when the page appears and removed when it disappears, so the handler
 * only acts while the page is on screen.
 */
using System;
using DorraNor.ViewModels.Account;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        private readonly LoginViewModel loginViewModel;
        public Login()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            loginViewModel = new LoginViewModel();

            this.BindingContext = loginViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            RegisterSubscriptions();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            DisposeSubscriptions();
        }
        private void RegisterSubscriptions()
        {

            // The string payload is an error text; null or empty means registration succeeded.
            MessagingCenter.Subscribe<Application, string>(this, RennoNia.Models.Enums.MessageTypes.PushNotificationRegistrationCompleted.ToString(), (app, error) =>
            {
                // MessagingCenter runs handlers on the sender's thread, so view-model updates are
                // posted to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    loginViewModel.ClearMessage();
                    if (!string.IsNullOrEmpty(error))
                    {
                        const string msg = "Push Notification Registration Failed." +
                            "You can continue to log in and use the app, but you will NOT receive push notifications." +
                            "You can attempt registration again from the Profile page." +
                            "Please contact your office for support contact details.";

                        loginViewModel.SetMessage(msg, true);
                    }

                    // Login is enabled even after a failure, so registration errors never block
                    // sign-in.
                    loginViewModel.SetCanLogin(true);
                });
            });
        }


        private void DisposeSubscriptions()
        {

            // The sender type, argument type and message name must match the Subscribe call for
            // this handler to be removed.
            MessagingCenter.Unsubscribe<Application, string>(this, RennoNia.Models.Enums.MessageTypes.PushNotificationRegistrationCompleted.ToString());
        }
    }
}
