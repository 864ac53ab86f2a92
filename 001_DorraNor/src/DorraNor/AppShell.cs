/*
 * Builds all of the shell's navigation once, in the constructor: one flyout item holding the
 * bottom tabs, then flyout items of one page each, then the routes that pushed pages are reached
 * by. The Checklists tab is decided from the app setup model at that moment, so app setup has to
 * be loaded before the shell is created. Only the Leave item's visibility can change afterwards,
 * through its binding.
 */
using System;
using DorraNor.Pages;
using DorraNor.Pages.Employee;
using DorraNor.Pages.PlannerChecklist;
using DorraNor.Pages.Shift;
using DorraNor.Pages.SMS;
using DorraNor.Providers;
using DorraNor.ViewModels.Account;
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
            // AsMultipleItems lists each tab of this item as its own flyout entry as well as in
            // the tab bar.
            var main = new FlyoutItem { Title = "Home", FlyoutDisplayOptions = FlyoutDisplayOptions.AsMultipleItems };
            Items.Add(main);
            AddTab(main, "Shifts", "Details", typeof(EmployeeShifts));
            AddTab(main, "Messages", "Mail", typeof(EmployeeSMSes));
            // A missing model and a null flag both count as false; the check runs once, so a later
            // change to the setup adds no tab.
            if (AppSetupProvider.AppSetupModel?.ShowNonShiftChecklistTab == true)
            {
                AddTab(main, "Checklists", "Check", typeof(GeneralChecklists));
            }
            AddTab(main, "Profile", "User", typeof(Profile));

            AddItem("Past Shifts", typeof(PastShifts));
            // Leave shows only for users whose profile allows leave requests in the app.
            var leave = AddItem("Leave", typeof(EmployeeLeaveList));
            var profile = new UserProfileViewModel();
            // The binding is in place before the profile load starts, so the item follows whatever
            // value the load sets on ShowAppLeaveRequest.
            leave.SetBinding(BaseShellItem.IsVisibleProperty, new Binding(nameof(UserProfileViewModel.ShowAppLeaveRequest), source: profile));
            profile.GetUserProfile();
            AddItem("Work Times", typeof(EmployeeWorkTime));
            AddItem("Document Wallet", typeof(DocumentWallet));

            // Each route string must match, letter for letter, the name used when navigating to
            // it.
            Routing.RegisterRoute("EmployeeLeaveEntry", typeof(EmployeeLeaveEntry));
            Routing.RegisterRoute("ShiftDetails", typeof(ShiftDetails));
            Routing.RegisterRoute("Checklist", typeof(Pages.Checklist.Checklist));
            Routing.RegisterRoute("ShiftDocket", typeof(ShiftDocket));
            Routing.RegisterRoute("ShiftDocketApproval", typeof(ShiftDocketApproval));
            Routing.RegisterRoute("LinkedShifts", typeof(LinkedShifts));
        }

        private static void AddTab(FlyoutItem item, string title, string icon, Type pageType)
        {
            // ContentTemplate defers making the page until the tab is first shown.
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
