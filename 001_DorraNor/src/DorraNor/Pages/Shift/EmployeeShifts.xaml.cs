/*
 * Shows an employee's shifts through a view model that the page creates once and binds to. Each
 * time the page appears it sets the shell title, loads the view model and subscribes to messages,
 * and each time it disappears it unloads and unsubscribes, so the handlers run only while the page
 * is shown. Messages from per-shift view models open shift details, or confirm or decline a shift
 * after a yes/no alert, and a foreground push notification reloads the list.
 */
using System;
using RennoNia.Models.Enums;
using DorraNor.ViewModels.Shift;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Shift
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeShifts : ContentPage
    {
        private readonly EmployeeShiftsViewModel employeeShiftsViewModel;

        public EmployeeShifts()
        {
            InitializeComponent();
            employeeShiftsViewModel = new EmployeeShiftsViewModel();
            BindingContext = employeeShiftsViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Services.NavigationService.SetShellTitle(this, "Shifts");
            employeeShiftsViewModel.OnLoad();
            RegisterSubscriptions();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            employeeShiftsViewModel.OnUnload();
            // Pairs with RegisterSubscriptions in OnAppearing; without it, each return to the page
            // would add another set of handlers for the same messages.
            DisposeSubscriptions();

        }

        private void RegisterSubscriptions()
        {
            MessagingCenter.Subscribe<ShiftEmployeeViewModel>(this, MessageTypes.LoadShiftDetails.ToString(), async (vm) =>
            {
                employeeShiftsViewModel.Busy = true;
                // For ShiftId 7 and ShiftEmployeeId 3 the route is
                // "ShiftDetails?shiftId=7&shiftEmployeeId=3".
                await Services.NavigationService.NavigateTo($"ShiftDetails?shiftId={vm.ShiftId}&shiftEmployeeId={vm.ShiftEmployeeId}");
                employeeShiftsViewModel.Busy = false;
            });

            MessagingCenter.Subscribe<ShiftEmployeeViewModel>(this, MessageTypes.ConfirmShift.ToString(), async (vm) =>
            {
                var result = await DisplayAlert("Shift Confirmation", "Are you sure you want to confirm this shift?", "Yes", "No");
                // Only a "Yes" answer (true) reaches the view model; "No" does nothing.
                if (result)
                {
                    vm.ConfirmShiftEmployee();
                }
            });

            MessagingCenter.Subscribe<ShiftEmployeeViewModel>(this, MessageTypes.DeclineShift.ToString(), async (vm) =>
            {
                var result = await DisplayAlert("Shift Decline", "Are you sure you want to decline this shift?", "Yes", "No");
                if (result)
                {
                    vm.DeclineShiftEmployee();
                }
            });

            // Uses Application as the sender type, so only messages sent by an Application reach
            // this handler, which reloads the shift list.
            MessagingCenter.Subscribe<Application>(this, MessageTypes.ForegroundPushNotificationReceived.ToString(), (app) =>
            {
                employeeShiftsViewModel.GetShifts();
            });
        }

        private void DisposeSubscriptions()
        {
            MessagingCenter.Unsubscribe<ShiftEmployeeViewModel>(this, MessageTypes.LoadShiftDetails.ToString());
            MessagingCenter.Unsubscribe<ShiftEmployeeViewModel>(this, MessageTypes.ConfirmShift.ToString());
            MessagingCenter.Unsubscribe<ShiftEmployeeViewModel>(this, MessageTypes.DeclineShift.ToString());
            MessagingCenter.Unsubscribe<Application>(this, MessageTypes.ForegroundPushNotificationReceived.ToString());
        }

        private async void btnShowLinkedShifts_Clicked(object sender, EventArgs e)
        {
            // The button's CommandParameter holds the shift employee id; a value of "12" gives the
            // route "LinkedShifts?shiftEmployeeId=12".
            var shiftEmployeeId = Convert.ToInt32((sender as Button).CommandParameter);
            employeeShiftsViewModel.Busy = true;
            await Services.NavigationService.NavigateTo($"LinkedShifts?shiftEmployeeId={shiftEmployeeId}");
            employeeShiftsViewModel.Busy = false;
        }
    }
}
