/*
 * Runs a leave-request entry page that takes three Shell query parameters (id, e and s), and each
 * one raises a change notification only when its value really changes. Each time the page appears
 * it sets its title. If all three parameters are non-empty, it then gives the view model a linked
 * item built from them, and after that it calls OnLoad. Save asks the user to confirm, then hands
 * the view model a callback that navigates back. Cancel navigates back directly.
 */
using System;
using DorraNor.Services;
using DorraNor.ViewModels.Employee;
using Xamarin.Forms;

namespace DorraNor.Pages.Employee
{
    [QueryProperty(nameof(RecordId), "id")]
    [QueryProperty(nameof(Entity), "e")]
    [QueryProperty(nameof(Signature), "s")]
    public partial class EmployeeLeaveEntry : ContentPage
    {
        string _recordId;
        string _entity;
        string _signature;

        public string RecordId
		{
            get => _recordId;

			set
			{
                // The ordinal check skips the notification when Shell assigns the same value
                // again.
                if (string.Equals(_recordId, value, StringComparison.Ordinal))
                    return;

                _recordId = value;
                OnPropertyChanged();
			}
		}

        public string Entity
        {
            get => _entity;

            set
            {
                if (string.Equals(_entity, value, StringComparison.Ordinal))
                    return;

                _entity = value;
                OnPropertyChanged();
            }
        }

        public string Signature
        {
            get => _signature;

            set
            {
                if (string.Equals(_signature, value, StringComparison.Ordinal))
                    return;

                _signature = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The page creates this once and reuses it on every appearance, so state loaded earlier
        /// stays in place.
        /// </summary>
        readonly EmployeeLeaveEntryViewModel employeeLeaveEntryViewModel;
        public EmployeeLeaveEntry()
		{
			InitializeComponent();

            employeeLeaveEntryViewModel = new EmployeeLeaveEntryViewModel();
			BindingContext = employeeLeaveEntryViewModel;

            Shell.SetNavBarIsVisible(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            NavigationService.SetShellTitle(this, "Leave Request");
            // All three values must be present, or the item is not replaced. RecordId must hold
            // numeric text, because Convert.ToInt32 throws on anything else; for example, "42"
            // gives Id 42.
            if (!string.IsNullOrEmpty(RecordId) && !string.IsNullOrEmpty(Entity) && !string.IsNullOrEmpty(Signature))
            {
                employeeLeaveEntryViewModel.EmployeeUnavailableItem = new RennoNia.Models.Core.LinkedItem
                {
                    Id = Convert.ToInt32(RecordId),
                    Entity = Entity,
                    Signature = Signature
                };
            }

            employeeLeaveEntryViewModel.OnLoad();
        }

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            var confirmed = await this.DisplayAlert("Save Leave Request", "Are you sure you want to save this leave request?", "Yes", "No");
            if (confirmed)
            {
                // Going back is left to the view model through this callback, rather than the page
                // navigating after the call returns.
                employeeLeaveEntryViewModel.SaveEmployeeLeave(async () => await NavigationService.NavigateTo(".."));
            }
        }

		private async void btnCancel_Clicked(object sender, EventArgs e)
		{
            await NavigationService.NavigateTo("..");
        }
    }
}
