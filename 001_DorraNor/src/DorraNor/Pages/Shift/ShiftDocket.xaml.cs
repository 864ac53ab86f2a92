/*
 * Displays one shift docket in a Shell page, taking the docket id from the navigation query and
 * passing it to its view model once the page appears. While visible, the page listens for view
 * model messages that open the approval page, return to the shift list, or show a concurrency
 * alert and reload. Subscriptions are added on appearing and removed on disappearing, so a hidden
 * page leaves no handlers registered.
 */
using System;
using System.Threading.Tasks;
using DorraNor.Services;
using DorraNor.ViewModels.Shift.Docket;
using Xamarin.Forms;
using RennoNia.Models.Enums;

namespace DorraNor.Pages.Shift
{
    [QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
    public partial class ShiftDocket : ContentPage
    {
        private string _ShiftDocketId;
        public string ShiftDocketId
        {
            get => _ShiftDocketId;
            set
            {
                // The ordinal comparison skips repeated assignments, so setting the same query
                // value raises no change notification.
                if (string.Equals(_ShiftDocketId, value, StringComparison.Ordinal))
                {
                    return;
                }

                _ShiftDocketId = value;
                OnPropertyChanged(nameof(ShiftDocketId));
            }
        }

        readonly ShiftDocketViewModel shiftDocketViewModel;
        public ShiftDocket()
        {
            InitializeComponent();
            LoadLayout();
            shiftDocketViewModel = new ShiftDocketViewModel();
            BindingContext = shiftDocketViewModel;
            Shell.SetNavBarIsVisible(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationService.SetShellTitle(this, "Shift Docket");
            shiftDocketViewModel.OnLoad();
            RegisterSubscription();
            // The Loaded check stops a return to this page from reloading a docket already set.
            // The id must be numeric text, or Convert.ToInt32 throws.
            if (!string.IsNullOrEmpty(ShiftDocketId) && !shiftDocketViewModel.Loaded)
            {
                shiftDocketViewModel.SetShiftDocket(Convert.ToInt32(ShiftDocketId));
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            shiftDocketViewModel.OnUnload();
            DisposeSubscription();
        }

        private void RegisterSubscription()
        {
            MessagingCenter.Subscribe<ShiftDocketViewModel>(this, MessageTypes.LoadDocketApproval.ToString(), async vm =>
            {
                // Busy stays true while navigation is awaited and is cleared only after it
                // completes.
                shiftDocketViewModel.Busy = true;
                await NavigationService.NavigateTo($"ShiftDocketApproval?shiftDocketId={vm.shiftDocketId}");
                shiftDocketViewModel.Busy = false;
            });

            MessagingCenter.Subscribe<ShiftDocketViewModel>(this, MessageTypes.LoadShifts.ToString(), async vm =>
            {
                await NavigateToShiftList();
            });

            MessagingCenter.Subscribe<ShiftDocketViewModel, string>(this, MessageTypes.DocketConcurrencyError.ToString(), async (vm, error) =>
            {
                await DisplayAlert("Concurrency Error", error, "Ok");
                // Once the alert is dismissed, the docket is fetched again so the page shows
                // current data.
                vm.GetShiftDocket();
            });
        }

        private void DisposeSubscription()
        {
            MessagingCenter.Unsubscribe<ShiftDocketViewModel>(this, MessageTypes.LoadDocketApproval.ToString());
            MessagingCenter.Unsubscribe<ShiftDocketViewModel>(this, MessageTypes.LoadShifts.ToString());
            MessagingCenter.Unsubscribe<ShiftDocketViewModel, string>(this, MessageTypes.DocketConcurrencyError.ToString());
        }

        private async void btnShiftList_Clicked(object sender, EventArgs e)
        {
            await NavigateToShiftList();
        }

        private async Task NavigateToShiftList()
        {
            // "../.." goes back two levels in the Shell navigation stack.
            await NavigationService.NavigateTo("../..");
        }
    }
}
