/*
 * Shows one shift for one shift employee. Shell passes the shift id, shift employee id and a
 * read-only flag as query strings, and a ShiftDetailsViewModel, created in the constructor and
 * used as the binding context, does the loading and most of the work. On each appearance the page
 * loads the shift unless the view model's LoadOnAppearing is false, in which case it only sets
 * that flag back to true. It then subscribes to view model messages that open docket, docket
 * approval and checklist pages, and unsubscribes when the page disappears. Button handlers confirm
 * with alerts before calling the view model, and a search box filters the document list by file
 * name.
 */
using System;
using System.Linq;
using RennoNia.Models.Enums;
using RennoNia.Models.Extensions;
using RennoNia.Models.Shift;
using DorraNor.Services;
using DorraNor.ViewModels.Shift;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Shift
{
    [QueryProperty("ShiftId", "shiftId")]
    [QueryProperty("ShiftEmployeeId", "shiftEmployeeId")]
    [QueryProperty("ReadOnly", "readOnly")]
    public partial class ShiftDetails : ContentPage
    {
        /// <summary>
        /// Shared by every handler and set as BindingContext, so the bound UI and the handlers see
        /// the same state.
        /// </summary>
        private readonly ShiftDetailsViewModel shiftDetailsViewModel;
        /// <summary>
        /// Raw query-string values as Shell delivers them; OnAppearing converts them.
        /// </summary>
        private string shiftId;
        private string shiftEmployeeId;
        private string readOnly;

        public string ShiftId
        {
            get => shiftId;
            set
            {
                // The string.Equals guard raises PropertyChanged only when Shell assigns a
                // different value, including a change to or from null.
                if (!string.Equals(shiftId, value))
                {
                    shiftId = value;
                    OnPropertyChanged(nameof(ShiftId));
                }
            }
        }

        public string ShiftEmployeeId
        {
            get => shiftEmployeeId;
            set
            {
                if (!string.Equals(shiftEmployeeId, value))
                {
                    shiftEmployeeId = value;
                    OnPropertyChanged(nameof(ShiftEmployeeId));
                }
            }
        }

        public string ReadOnly
        {
            get => readOnly;
            set
            {
                if (!string.Equals(readOnly, value))
                {
                    readOnly = value;
                    OnPropertyChanged(nameof(ReadOnly));
                }
            }
        }

        public ShiftDetails()
        {
            // InitializeComponent must run first, because the following lines assign templates to
            // controls that it creates.
            InitializeComponent();

            // The rows that are built in code
            lvTrafficControllers.GroupHeaderTemplate = CreateGroupHeaderTemplate();
            lvVehicles.ItemTemplate = new DataTemplate(LoadVehicleTemplate);
            cvArrowBoards.ItemTemplate = CreateArrowBoardTemplate();
            // The checklist rows are a bindable layout, not a list view, so their template is
            // attached through BindableLayout.SetItemTemplate.
            BindableLayout.SetItemTemplate(slChecklistItems, new DataTemplate(new ChecklistItemTemplate(this).LoadDataTemplate));

            shiftDetailsViewModel = new ShiftDetailsViewModel();

            // Set the binding context
            BindingContext = shiftDetailsViewModel;

            // Remove the nav bar
            Shell.SetNavBarIsVisible(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            NavigationService.SetShellTitle(this, "Shift Details");

            // Check if we have to load the bindings
            if (shiftDetailsViewModel.LoadOnAppearing)
            {
                // Get bools
                if (!string.IsNullOrEmpty(ReadOnly))
                {
                    // Convert.ToBoolean accepts "true" or "false" in any letter case and throws
                    // FormatException for other text; an absent or empty value leaves the view
                    // model's ReadOnly unchanged.
                    shiftDetailsViewModel.ReadOnly = Convert.ToBoolean(ReadOnly);
                }

                // Get the shift
                if (!string.IsNullOrEmpty(ShiftId) && !string.IsNullOrEmpty(ShiftEmployeeId))
                {
                    // Both ids are required, and with only one present nothing loads. SetShift
                    // runs before OnLoad so the load uses these ids, and a non-numeric id makes
                    // Convert.ToInt32 throw FormatException.
                    shiftDetailsViewModel.SetShift(Convert.ToInt32(ShiftId), Convert.ToInt32(ShiftEmployeeId));
                    shiftDetailsViewModel.OnLoad();
                }
            }
            else
            {
                // A false flag skips exactly one reload: it is set back to true here, so the next
                // appearance loads again unless something clears it first.
                shiftDetailsViewModel.LoadOnAppearing = true;
            }

            // Handlers live only between OnAppearing and OnDisappearing, so view model messages
            // sent while another page is on top are not handled here.
            RegisterSubscription();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            DisposeSubscription();
        }

        private void RegisterSubscription()
        {
            // Load the Docket
            MessagingCenter.Subscribe<ShiftDetailsViewModel>(this, MessageTypes.LoadDocket.ToString(), async (vm) =>
            {
                // The message sender is the view model to use; a message without a docket id is
                // ignored, and Busy stays true until navigation completes.
                if (vm.ShiftDocketId != null)
                {
                    vm.Busy = true;
                    await NavigationService.NavigateTo($"ShiftDocket?shiftDocketId={vm.ShiftDocketId.Value}");
                    vm.Busy = false;
                }
            });

            // Load the Docket Approval
            MessagingCenter.Subscribe<ShiftDetailsViewModel>(this, MessageTypes.LoadDocketApproval.ToString(), async (vm) =>
            {
                // Like LoadDocket, a message without a docket id is ignored.
                if (vm.ShiftDocketId != null)
                {
                    // Busy is set on this page's own view model here, whereas LoadDocket sets it
                    // on the sender.
                    shiftDetailsViewModel.Busy = true;

                    await NavigationService.NavigateTo($"ShiftDocketApproval?shiftDocketId={vm.ShiftDocketId.Value}");

                    shiftDetailsViewModel.Busy = false;
                }
            });

            // Create the Checklist
            MessagingCenter.Subscribe<ShiftDetailsViewModel, int>(this, MessageTypes.OnChecklistCreated.ToString(), async (vm, checkListId) =>
            {
                // Set the ViewModel to Busy
                vm.Busy = true;

                // The permission is computed before navigating and passed in the query, where a
                // bool is written as "True" or "False".
                bool supervisorTeamLeaderEdit = shiftDetailsViewModel.GetCanEditShiftChecklistAsSupervisorOrTeamleader();

                // Navigate to the checklist page
                await NavigationService.NavigateTo($"Checklist?checklistId={checkListId}&supervisorTeamLeaderEdit={supervisorTeamLeaderEdit}");

                // Restore state, Not Busy to true
                vm.Busy = false;
            });
        }

        private void DisposeSubscription()
        {
            MessagingCenter.Unsubscribe<ShiftDetailsViewModel>(this, MessageTypes.LoadDocket.ToString());
            MessagingCenter.Unsubscribe<ShiftDetailsViewModel>(this, MessageTypes.LoadDocketApproval.ToString());
            // The type arguments must match the Subscribe call, <ShiftDetailsViewModel, int>, or
            // this subscription would not be removed.
            MessagingCenter.Unsubscribe<ShiftDetailsViewModel, int>(this, MessageTypes.OnChecklistCreated.ToString());
        }

        private async void btnAddDocket_Clicked(object sender, EventArgs e)
        {
            // If any required checklist templates are missing, the alert lists their titles joined
            // by StringExtensions.Concat with double newlines. Accept ("Continue to Docket") goes
            // on to add the docket, and cancel switches to the Checklists tab; with nothing
            // missing the docket is added directly.
            var missingChecklistTitles = shiftDetailsViewModel.GetMissingRequiredChecklistTemplates();
            if (missingChecklistTitles.Any())
            {
                var confirmed = await DisplayAlert(
                    "Add Docket",
                    $"The following Checklists are mandatory:{Environment.NewLine}{Environment.NewLine}{StringExtensions.Concat(Environment.NewLine + Environment.NewLine, true, missingChecklistTitles.ToArray())}{Environment.NewLine}{Environment.NewLine}" +
                    $"You can create and save the Docket without these Checklists but you will not be able to approve it.",
                    "Continue to Docket",
                    "Go to Checklists");

                if (confirmed)
                {
                    await AddShiftDocket();
                }
                else
                {
                    shiftDetailsViewModel.ActivateTab("Checklists");
                }
            }
            else
            {
                await AddShiftDocket();
            }
        }

        private async void btnEditDocket_Clicked(object sender, EventArgs e)
        {
            // Same mandatory-checklist check as adding, but editing calls EditShiftDocket
            // directly, with no linked-shift confirmation.
            var missingChecklistTitles = shiftDetailsViewModel.GetMissingRequiredChecklistTemplates();
            if (missingChecklistTitles.Any())
            {
                var confirmed = await DisplayAlert(
                    "Edit Docket",
                    $"The following Checklists are mandatory:{Environment.NewLine}{Environment.NewLine}{StringExtensions.Concat(Environment.NewLine + Environment.NewLine, true, missingChecklistTitles.ToArray())}{Environment.NewLine}{Environment.NewLine}" +
                    $"You can create and save the Docket without these Checklists but you will not be able to approve it.",
                    "Continue to Docket",
                    "Go to Checklists");

                if (confirmed)
                {
                    shiftDetailsViewModel.EditShiftDocket();
                }
                else
                {
                    shiftDetailsViewModel.ActivateTab("Checklists");
                }
            }
            else
            {
                shiftDetailsViewModel.EditShiftDocket();
            }
        }

        private async void btnTakeOverLinkedShiftDocket_Clicked(object sender, EventArgs e)
        {
            // Without CanTakeOverLinkedShiftDocket the tap does nothing; with it, the user must
            // confirm, since the alert states that editing cannot be handed back.
            if (shiftDetailsViewModel.CanTakeOverLinkedShiftDocket)
            {
                var confirmed = await DisplayAlert("Confirm", $"Are you sure that you want to take over editing this docket that was created by {shiftDetailsViewModel.DocketCreatedByEmployeeName}? {Environment.NewLine}{Environment.NewLine}Please note that after you take over editing, you cannot then hand it back to " +
                    $"{shiftDetailsViewModel.DocketCreatedByEmployeeName}.", "Yes", "No");

                if (confirmed)
                {
                    shiftDetailsViewModel.TakeOverLinkedShiftDocket();
                }
            }
        }

        private async void EditChecklistItem_Clicked(object sender, EventArgs e)
        {
            // The sender must be a Button whose CommandParameter carries the checklist id.
            var checklistId = (sender as Button).CommandParameter.GetValue<int>();

            // Set bindings to Busy = true
            shiftDetailsViewModel.Busy = true;

            // Mirrors the OnChecklistCreated handler, so opening an existing checklist passes the
            // same supervisor/team leader permission.
            bool supervisorTeamLeaderEdit = shiftDetailsViewModel.GetCanEditShiftChecklistAsSupervisorOrTeamleader();

            // Navigate to the checklist page
            await NavigationService.NavigateTo($"Checklist?checklistId={checklistId}&supervisorTeamLeaderEdit={supervisorTeamLeaderEdit}");

            // Restore state, Not Busy to true
            shiftDetailsViewModel.Busy = false;
        }

        private async void DeleteChecklistItem_Clicked(object sender, EventArgs e)
        {
            var deleteChecklist = await DisplayAlert("Delete", "Are you sure you want to delete this checklist?", "Yes", "No");
            if (deleteChecklist)
            {
                // The id is read only after the user confirms deletion.
                var checklistId = (sender as Button).CommandParameter.GetValue<int>();
                shiftDetailsViewModel.DeleteChecklist(checklistId);
            }
        }

        private async void btnActivatePermit_Clicked(object sender, EventArgs e)
        {
            var confirmed = await DisplayAlert("Permit Activated", $"Are you sure you want to record the {shiftDetailsViewModel.ShiftPermitName} as having been activated?", "Yes", "No");
            if (confirmed)
            {
                // Activation is awaited inside this handler; the deactivation call below is not
                // awaited.
                await shiftDetailsViewModel.ActivateShiftPermit();
            }
        }

        private async void btnDeactivatePermit_Clicked(object sender, EventArgs e)
        {
            var confirmed = await DisplayAlert("Deactivate Permit", $"Are you sure you want to record the {shiftDetailsViewModel.ShiftPermitName} as having been deactivated?", "Yes", "No");
            if (confirmed)
            {
                shiftDetailsViewModel.DeactivateShiftPermit();
            }
        }

        private async void btnViewDocket_Clicked(object sender, EventArgs e)
        {
            shiftDetailsViewModel.Busy = true;
            // Needs ShiftDocketId to have a value, because .Value throws otherwise; readOnly=true
            // opens the approval page for viewing only.
            await NavigationService.NavigateTo($"ShiftDocketApproval?shiftDocketId={shiftDetailsViewModel.ShiftDocketId.Value}&readOnly=true");
            shiftDetailsViewModel.Busy = false;
        }

        private async void btnBack_Clicked(object sender, EventArgs e)
        { 
            // ".." pops back one level in Shell navigation.
            await NavigationService.NavigateTo("..");
        }

        /// <summary>
        /// Runs from the AddShiftDocket callback when another team member already created the
        /// docket; GetShiftDetails then reloads the shift so that docket is shown.
        /// </summary>
        private async System.Threading.Tasks.Task OnDocketAlreadyCreated()
        {
            // Show the message
            await DisplayAlert(string.Empty, $"Docket has already been created by another team member.", "Ok");

            // Refresh the page
            shiftDetailsViewModel.GetShiftDetails();
        }

        private async System.Threading.Tasks.Task<bool> ConfirmAddDocket()
        {
            // Only linked shifts ask for confirmation, because there the Team Leader would
            // normally add the docket; otherwise the method returns true without prompting.
            if (shiftDetailsViewModel.LinkedShift)
            {
                // Ask the user if they are sure they want to add the docket
                return await DisplayAlert(
                    "Confirm",
                    $"Are you sure you want to add the docket for this shift?{Environment.NewLine}{Environment.NewLine}Please note that normally the Team Leader will add the docket for this shift.{Environment.NewLine}{Environment.NewLine}If you add the docket, then the Team Leader will not be able to edit it.",
                    "Yes",
                    "No");
            }
            return true;
        }

        /// <summary>
        /// Order: confirm, then ask the view model to add the docket. The view model reports
        /// through the callback whether a docket already existed, and only then is the message
        /// shown and the shift reloaded.
        /// </summary>
        private async System.Threading.Tasks.Task AddShiftDocket()
        {
            if (await ConfirmAddDocket())
            {
                shiftDetailsViewModel.AddShiftDocket(
                    async (bool docketAlreadyCreated) =>
                    {
                        if (docketAlreadyCreated)
                        {
                            await OnDocketAlreadyCreated();
                        }
                    });
            }
        }

        private void sbDocument_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Skips work when the text did not actually change.
            if (e.OldTextValue == e.NewTextValue)
            {
                return;
            }

            var viewModel = BindingContext as ShiftDetailsViewModel;
            // Clearing the search restores the full list from ShiftDocumentsSource, which holds
            // every document, while ShiftDocuments holds what is displayed.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                viewModel.ShiftDocuments.ReplaceRange(viewModel.ShiftDocumentsSource);
                return;
            }

            // Both sides are lowercased, so matching ignores case; "plan" finds "Site_PLAN.pdf".
            // Documents with a null or empty FileName never match a non-empty search.
            var searchText = e.NewTextValue.ToLower();
            var searchResult = viewModel.ShiftDocumentsSource.Where(d => !string.IsNullOrEmpty(d.FileName) && d.FileName.ToLower().Contains(searchText));
            viewModel.ShiftDocuments.ReplaceRange(searchResult);
        }
    }
}
