/*
 * A startup page with its navigation bar hidden runs the app setup provider each time it appears
 * and then reacts to the result. On success it reads the setup model, stores its theme colour as
 * an application resource, stops the aiAppSetup indicator and switches to the main page. On
 * failure it stops the indicator, shows an alert with any provider error detail appended, and
 * switches to the main page after the alert closes.
 */
using RennoNia.Models.UI;
using System;
using System.Threading.Tasks;
using DorraNor.Providers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppSetup : ContentPage
    {
        public AppSetup()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// The returned flag is not used here, and setup runs again on every appearance.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await this.InitializeAppSetup();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        #region Methods

        /// <summary>
        /// Both branches end in SetMainPage, so the app leaves this page whether or not setup
        /// succeeded.
        /// </summary>
        private async Task<bool> InitializeAppSetup()
        {
            bool appSetupInitialized = await AppSetupProvider.Initialize();

            if (appSetupInitialized)
            {
                AppSetupModel appSetupModel = AppSetupProvider.AppSetupModel;

                // Set the app theme using the colour from app setup
                this.SetAppTheme(appSetupModel.AppThemeColour);

                this.aiAppSetup.IsRunning = false;

                Services.NavigationService.SetMainPage();
            }
            else
            {
                this.aiAppSetup.IsRunning = false;

                string appSetupErrorMessage = "We could not complete the initial setup. Please close the " +
                    "app and try again. If the problem persists, contact support.";

                // Provider detail goes on its own line under the fixed message, and only when it
                // is non-empty.
                if (!string.IsNullOrEmpty(AppSetupProvider.AppSetUpError))
                {
                    appSetupErrorMessage += Environment.NewLine + AppSetupProvider.AppSetUpError;
                }

                // Awaiting the alert delays navigation until the user taps OK.
                await this.DisplayAlert(
                    "App Setup Error",
                    appSetupErrorMessage,
                    "OK");

                Services.NavigationService.SetMainPage();
            }

            return appSetupInitialized;
        }

        /// <summary>
        /// Set app theme colour using the passed hex color value.
        /// </summary>
        private void SetAppTheme(string hexColourCode)
        {
            // Any exception here is caught and ignored, so a bad colour leaves resources unchanged
            // and setup still reaches navigation.
            try
            {
                Color themeColour = Color.FromHex(hexColourCode);
                string appThemeColourKey = Constants.AppThemePrimaryColourKey;

                // add resource value if it doesn't not exists; update it a value already exists
                if (Application.Current.Resources.ContainsKey(appThemeColourKey))
                {
                    Application.Current.Resources[appThemeColourKey] = themeColour;
                }
                else
                {
                    Application.Current.Resources.Add(appThemeColourKey, themeColour);
                }
            }
            catch (Exception)
            {
            
            }
        }

        #endregion
    }
}
