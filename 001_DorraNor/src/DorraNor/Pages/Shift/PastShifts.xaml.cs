/*
 * Lists past shifts through a PastShiftListViewModel that the constructor creates and binds, and
 * reloads it each time the page appears. A details button finds the tapped shift by its id and, if
 * that shift has an employee assignment, opens the ShiftDetails route.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorraNor.ViewModels.Shift;
using DorraNor.Services;
using RennoNia.Models.Shift;
using RennoNia.Models.Extensions;
using System.Linq;

namespace DorraNor.Pages.Shift
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PastShifts : ContentPage
    {
        public PastShifts()
        {
            InitializeComponent ();

            this.BindingContext = new PastShiftListViewModel();
            // Caps the date picker at yesterday, at midnight, so no date from today onward can be
            // chosen.
            dpShiftDate.MaximumDate = DateTime.Now.AddDays(-1).Date;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationService.SetShellTitle(this, "Past Shifts");
            (this.BindingContext as PastShiftListViewModel).OnLoad();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async void btnDetails_Clicked(object sender, EventArgs e)
        {
            int shiftId = (sender as Button).CommandParameter.GetValue<int>();
            PastShiftListViewModel vm = this.BindingContext as PastShiftListViewModel;
            // SingleOrDefault gives null when no item matches, and then the tap does nothing.
            PastShiftItem item = vm.PastShifts.SingleOrDefault(s => s.Shift.Id == shiftId);
            if (item != null && item.ShiftEmployee.HasValue())
            {
                vm.Busy = true;
                // Non-editable shifts open read-only; the bool goes into the query as True or
                // False.
                bool readOnly = !item.Editable;
                await NavigationService.NavigateTo($"ShiftDetails?shiftId={shiftId}&shiftEmployeeId={item.ShiftEmployee.Id.Value}&readOnly={readOnly}");
                vm.Busy = false;
            }
        }
    }
}
