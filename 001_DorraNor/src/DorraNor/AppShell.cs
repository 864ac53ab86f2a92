using System;
using DorraNor.Pages;
using DorraNor.Pages.Shift;
using DorraNor.Providers;
using Xamarin.Forms;

namespace DorraNor
{
    /// <summary>
    /// The main shell: the tabs of the former MainTabPage, the pages that set a shell title as
    /// its other items, and the routes that the view models navigate to.
    /// </summary>
    public class AppShell : Shell
    {
        public AppShell()
        {
            var main = new FlyoutItem { Title = "Home", FlyoutDisplayOptions = FlyoutDisplayOptions.AsMultipleItems };
            Items.Add(main);
            AddTab(main, "Shifts", "Details", typeof(EmployeeShifts));
            AddTab(main, "Profile", "User", typeof(Profile));
            AddItem("Past Shifts", typeof(PastShifts));
            Routing.RegisterRoute("LinkedShifts", typeof(LinkedShifts));
        }

        private static void AddTab(FlyoutItem item, string title, string icon, Type pageType)
        {
            item.Items.Add(new ShellContent { Title = title, Icon = icon, ContentTemplate = new DataTemplate(pageType) });
        }

        private FlyoutItem AddItem(string title, Type pageType)
        {
            var item = new FlyoutItem { Title = title };
            item.Items.Add(new ShellContent { Title = title, ContentTemplate = new DataTemplate(pageType) });
            Items.Add(item);
            return item;
        }
    }
}
