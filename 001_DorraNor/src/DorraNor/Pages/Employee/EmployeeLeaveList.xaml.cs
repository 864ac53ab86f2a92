/*
 * Shows an employee's leave requests on a Xamarin.Forms page, bound to a view model the page
 * creates once. Each time the page appears, it sets the shell title and calls the view model's
 * load. The buttons open the entry page for a new or existing request, or delete a request after
 * the user confirms.
 */
using System;
using RennoNia.Models.Core;
using RennoNia.Models.Extensions;
using DorraNor.Services;
using DorraNor.ViewModels.Employee;
using Xamarin.Forms;

namespace DorraNor.Pages.Employee
{
    public partial class EmployeeLeaveList : ContentPage
    {
        private readonly EmployeeLeaveListViewModel employeeLeaveListViewModel;

        public EmployeeLeaveList()
        {
            InitializeComponent();
            
            employeeLeaveListViewModel = new EmployeeLeaveListViewModel();
            BindingContext = employeeLeaveListViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationService.SetShellTitle(this, "Leave Requests");
            // Called on every appearance, including when the user returns from the entry page.
            employeeLeaveListViewModel.OnLoad();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        #region Event-Handling
        private async void btnAddLeave_Clicked(object sender, EventArgs e)
        {
            // Busy stays set until the navigation task completes.
            employeeLeaveListViewModel.Busy = true;
            await NavigationService.NavigateTo("EmployeeLeaveEntry");
            employeeLeaveListViewModel.Busy = false;
        }

        private async void btnDeleteLeave_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Delete Leave Request", "Are you sure you want to delete this leave request?", "Yes", "No"))
            {
                // The button's CommandParameter holds the request id and is converted to an int.
                var eunaId = Convert.ToInt32((sender as Button).CommandParameter);
                employeeLeaveListViewModel.DeleteLeaveRequest(eunaId);
            }
        }

        private async void btnEditLeave_Clicked(object sender, EventArgs e)
        {
            // The row's bound LinkedItem becomes a query string with keys id, e and s, so the
            // entry page opens on that request.
            string query = ((sender as Button).CommandParameter as LinkedItem).ToQueryString("id", "e", "s");
            await NavigationService.NavigateTo($"EmployeeLeaveEntry?{query}");
        }
        #endregion
    }
}
