/*
 * Shows the shifts linked to one shift-employee record on a Xamarin.Forms Shell page. Shell
 * navigation fills ShiftEmployeeId from the "shiftEmployeeId" query parameter. Each time the page
 * appears, that string is converted to an int and passed to the page's own
 * LinkedShiftListViewModel before OnLoad runs. OnUnload runs when the page disappears. Detail
 * buttons open ShiftDetails for a row, and the back button returns to the previous page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DorraNor.Services;
using DorraNor.Controls;
using DorraNor.ViewModels.Shift;

namespace DorraNor.Pages.Shift
{
    [QueryProperty(nameof(ShiftEmployeeId), "shiftEmployeeId")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LinkedShifts : ContentPage
    {
        private string shiftEmployeeId;

        private readonly LinkedShiftListViewModel linkedShiftListViewModel;

        public string ShiftEmployeeId
        {
            get => shiftEmployeeId;
            set
            {
                // Ordinal comparison skips raising PropertyChanged when navigation supplies the
                // same id again.
                if (String.Equals(shiftEmployeeId, value, StringComparison.Ordinal)) return;
                shiftEmployeeId = value;
                OnPropertyChanged(nameof(ShiftEmployeeId));
            }
        }

        public LinkedShifts()
        {
            InitializeComponent();

            linkedShiftListViewModel = new LinkedShiftListViewModel();
            BindingContext = linkedShiftListViewModel;
            
            // disable Shell navigation bar on this page - using custom page header instead
            Shell.SetNavBarIsVisible(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            DorraNor.Services.NavigationService.SetShellTitle(this, "Linked Shifts");

            // With no id, nothing loads; a non-numeric value such as "12a" makes Convert.ToInt32
            // throw FormatException.
            if (!String.IsNullOrEmpty(ShiftEmployeeId))
            {
                linkedShiftListViewModel.ShiftEmployeeId = Convert.ToInt32(ShiftEmployeeId);
                linkedShiftListViewModel.OnLoad();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            linkedShiftListViewModel.OnUnload();
        }

        private async void btnDetails_Clicked(System.Object sender, System.EventArgs e)
        {
            // The button's CommandParameter carries the row's item view model, whose two ids build
            // the ShiftDetails route.
            var item = (sender as Button).CommandParameter as DorraNor.ViewModels.Shift.LinkedShiftItemViewModel;

            // Busy stays true only while the navigation call is awaited.
            linkedShiftListViewModel.Busy = true;
            await NavigationService.NavigateTo($"ShiftDetails?shiftId={item.ShiftId}&shiftEmployeeId={item.ShiftEmployeeId}");
            linkedShiftListViewModel.Busy = false;
        }

        private async void btnBack_Clicked(System.Object sender, System.EventArgs e)
        {
            // ".." is the Shell route for going back one level.
            await NavigationService.NavigateTo("..");
        }
    }
}
