/*
 * Shows a shift docket for approval and captures the approver's signature on a Xamarin.Forms Shell
 * page. Shell query parameters set the docket id and a read-only flag as strings. Each time the
 * page appears, it loads the view model, subscribes to the approval-confirmation message, applies
 * the flag and passes the parsed id on. The view model reads the signature through a delegate this
 * page installs. It asks for confirmation by message, and the page answers with a dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RennoNia.Models.Enums;
using DorraNor.Services;
using DorraNor.ViewModels.Shift.Docket;
using Xamarin.Forms;

namespace DorraNor.Pages.Shift
{
    [QueryProperty("ShiftDocketId", "shiftDocketId")]
    [QueryProperty("ReadOnly", "readOnly")]
    public partial class ShiftDocketApproval : ContentPage
    {
        public string ShiftDocketId
        {
            get => shiftDocketId;
            set
            {
                // The ordinal check skips the change notification when Shell assigns the same id
                // again.
                if (string.Equals(shiftDocketId, value, StringComparison.Ordinal)) return;
                shiftDocketId = value;
                OnPropertyChanged(nameof(ShiftDocketId));
            }
        }

        public string ReadOnly
        {
            get => readOnly;
            set
            {
                if (string.Equals(readOnly, value, StringComparison.Ordinal)) return;
                readOnly = value;
                OnPropertyChanged(nameof(ReadOnly));
            }
        }

        private readonly ShiftDocketViewModel shiftDocketViewModel;
        private string shiftDocketId;
        private string readOnly;

        public ShiftDocketApproval()
        {
            InitializeComponent();
            // The employee row template receives this page through parentValues.
            lvEmployees.ItemTemplate = new DataTemplate(new EmployeeItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            lvVehicles.ItemTemplate = CreateVehicleItemTemplate();
            lvArrowBoards.ItemTemplate = CreateArrowBoardItemTemplate();
            lvAfterCares.ItemTemplate = CreateAfterCareItemTemplate();
            shiftDocketViewModel = new ShiftDocketViewModel();
            BindingContext = shiftDocketViewModel;

            // This must run after the view model is created, because it assigns that view model's
            // GetSignature delegate.
            RegisterActions();
            Shell.SetNavBarIsVisible(this, false);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationService.SetShellTitle(this, "Docket Approval");
            shiftDocketViewModel.OnLoad();
            RegisterSubscription();
            if (!string.IsNullOrEmpty(ReadOnly))
            {
                // Convert.ToBoolean accepts only "true" or "false", ignoring case, so any other
                // non-empty text throws a FormatException.
                shiftDocketViewModel.ReadOnly = Convert.ToBoolean(ReadOnly);
                if (shiftDocketViewModel.ReadOnly)
                {
                    Title = "Docket";
                    lblPageTitle.Text = "Docket";
                }
            }
            if (!string.IsNullOrEmpty(ShiftDocketId))
            {
                // A non-numeric id throws a FormatException, and an empty id leaves the docket
                // unset.
                shiftDocketViewModel.SetShiftDocket(Convert.ToInt32(ShiftDocketId));
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Unsubscribing here pairs with the subscription in OnAppearing, so repeated visits
            // never stack duplicate confirmation handlers.
            shiftDocketViewModel.OnUnload();
            DisposeSubscription();
        }

        public void OnClearSignatureImageTapped(object sender, EventArgs args)
        {
            svDocketSignature.Clear();
        }

        public async void btnReturnToShifts_Clicked(object sender, EventArgs args)
        {
            await NavigateToShiftList();
        }

        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            await NavigationService.NavigateTo("..");
        }

        private void RegisterActions()
        {
            // Returns the drawn signature as PNG bytes, or null when the pad has no points, so the
            // view model can tell an unsigned docket apart.
            shiftDocketViewModel.GetSignature = async () =>
            {
                if (svDocketSignature.Points.Count() > 0)
                {
                    using (var stream = await svDocketSignature.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png, true, true))
                    using (var ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        return ms.ToArray();
                    }
                }
                else
                {
                    return null;
                }
                
            };
        }

        private void RegisterSubscription()
        {
            // The null source argument accepts the message from any ShiftDocketViewModel instance,
            // not only this page's own.
            MessagingCenter.Subscribe<ShiftDocketViewModel>(this, MessageTypes.ApproveDocketConfirmation.ToString(),
                async (vm) =>
                {
                    bool confirmed = await DisplayAlert("Shift Docket Approval", "Are you sure you want to approve this docket?", "Yes", "No");
                    // Only a "Yes" answer signs off; "No" leaves the docket untouched.
                    if (confirmed)
                    {
                        vm.SignOffDocket();
                    }
                }, null);
        }

        private void DisposeSubscription()
        {
            MessagingCenter.Unsubscribe<ShiftDocketViewModel>(this, MessageTypes.ApproveDocketConfirmation.ToString());
        }

        private async Task NavigateToShiftList()
        {
            var stackLength = Navigation.NavigationStack.Count;
            var backRoute = string.Empty;

            // Builds one ".." per page above the root. With three pages on the stack, the loop
            // runs for i = 1 and 2, giving "../..".
            for (int i = 1; i < stackLength; i++)
            {
                backRoute = string.IsNullOrEmpty(backRoute) ? ".." : backRoute + "/..";
            }

            if (!string.IsNullOrEmpty(backRoute))
            {
                await NavigationService.NavigateTo(backRoute);
            } else
            {
                // Reached when the stack holds one page or none, so the loop added nothing.
                await NavigationService.NavigateTo("..");
            }
        }
    }
}
