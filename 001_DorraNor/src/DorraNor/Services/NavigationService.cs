/*
 * Switches the application's root page and navigates inside the Shell, and on iOS tablets sets a
 * page's title view by hand. Login, AppSetupPage and SetMainPage replace MainPage outright,
 * dropping any existing navigation stack. NavigateTo and PushAsync go through Shell.Current, so
 * they need the AppShell set by SetMainPage to be the current main page.
 */
using System.Threading.Tasks;
using DorraNor.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;
using Page = Xamarin.Forms.Page;

namespace DorraNor.Services
{
    public static class NavigationService
    {
        public static void Login()
        {
            Application.Current.MainPage = new Login();
        }

        public static void AppSetupPage()
        {
            Application.Current.MainPage = new AppSetup();
        }

        public static void SetMainPage()
        {
            Application.Current.MainPage = new AppShell();
        }

        public static async Task NavigateTo(string route)
        {
            await Shell.Current.GoToAsync(route);
        }

        public static async Task PushAsync(Page page)
        {
            await Shell.Current.Navigation.PushAsync(page);
        }

        /// <exception cref="System.NotImplementedException"></exception>
        public static async Task<T?> ShowPopup<T>(string popupName, object? model = null)
        {
            throw new System.NotImplementedException($"{popupName} implementation not found.");
        }

        public static void SetShellTitle(Page page, string title)
        {
            // Queued on the main thread because it changes views; it does nothing unless the
            // device is an iOS tablet on major version 18 or later.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet && DeviceInfo.Version is {Major: >= 18})
                {
                    // Insets are read before the safe area is turned off and are used below to pad
                    // the page by hand when the navigation bar is hidden.
                    var insets = page.On<iOS>().SafeAreaInsets();
                    page.On<iOS>().SetUseSafeArea(false);
                    Shell.SetTitleView(page, null);
                    page.Title = title;
                    var container = new Grid
                    {
                        ColumnDefinitions = { new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)} }
                    };
                    var titleLabel = new Label
                    {
                        Text = title,
                        FontSize = 18,
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Color.Black,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };
                    container.Children.Add(titleLabel, 0, 0);
                    Shell.SetTitleView(page, container);
                    if (!Shell.GetNavBarIsVisible(page))
                    {
                        // Adds 5 extra units above the top inset; the background needs a "bgcolor"
                        // entry in the application resources, since the dictionary indexer throws
                        // for a missing key.
                        page.Padding = new Thickness(insets.Left, insets.Top + 5, insets.Right, insets.Bottom);
                        page.BackgroundColor = (Color)Application.Current.Resources["bgcolor"];
                    }
                    page.ForceLayout();
                }
            });
        }
    }
}
