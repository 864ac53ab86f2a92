using System;
using RennoNia.Models.Enums;
using RennoNia.Models.Extensions;
using DorraNor.Services;
using DorraNor.ViewModels.Checklist;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.PlannerChecklist
{
    /// <summary>
    /// The Checklists tab: checklists made without a shift, from a depot's templates.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralChecklists : ContentPage
    {
        private readonly GeneralChecklistViewModel generalChecklistViewModel;

        public GeneralChecklists()
        {
            InitializeComponent();

            generalChecklistViewModel = new GeneralChecklistViewModel();

            BindingContext = generalChecklistViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            NavigationService.SetShellTitle(this, "Checklists");

            // Reloads on each appearance, so a checklist saved or submitted on the checklist page
            // shows its new state on return.
            generalChecklistViewModel.OnLoad();

            RegisterSubscription();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            DisposeSubscription();
        }

        private void RegisterSubscription()
        {
            // Open the checklist just created
            MessagingCenter.Subscribe<GeneralChecklistViewModel, int>(this, MessageTypes.OnChecklistCreated.ToString(), async (vm, checkListId) =>
            {
                await OpenChecklist(checkListId);
            });
        }

        private void DisposeSubscription()
        {
            MessagingCenter.Unsubscribe<GeneralChecklistViewModel, int>(this, MessageTypes.OnChecklistCreated.ToString());
        }

        private void btnStartChecklist_Clicked(object sender, EventArgs e)
        {
            generalChecklistViewModel.StartNewChecklist();
        }

        private async void EditChecklistItem_Clicked(object sender, EventArgs e)
        {
            var checklistId = (sender as Button).CommandParameter.GetValue<int>();
            await OpenChecklist(checklistId);
        }

        private async void DeleteChecklistItem_Clicked(object sender, EventArgs e)
        {
            var deleteChecklist = await DisplayAlert("Delete", "Are you sure you want to delete this checklist?", "Yes", "No");
            if (deleteChecklist)
            {
                var checklistId = (sender as Button).CommandParameter.GetValue<int>();
                generalChecklistViewModel.DeleteChecklist(checklistId);
            }
        }

        /// <summary>
        /// General checklists are edited as their creator, never as a shift's supervisor or team
        /// leader (the list rows are built the same way).
        /// </summary>
        private async System.Threading.Tasks.Task OpenChecklist(int checklistId)
        {
            generalChecklistViewModel.Busy = true;
            await NavigationService.NavigateTo($"Checklist?checklistId={checklistId}&supervisorTeamLeaderEdit=false");
            generalChecklistViewModel.Busy = false;
        }
    }
}
