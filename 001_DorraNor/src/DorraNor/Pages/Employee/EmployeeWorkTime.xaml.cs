using System;
using Syncfusion.SfPdfViewer.XForms;
using DorraNor.Services;
using DorraNor.ViewModels.Employee;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Employee
{
    public partial class EmployeeWorkTime : ContentPage
    {
        public EmployeeWorkTime()
        {
            InitializeComponent();
            BindingContext = new EmployeeWorkTimeViewModel();
            // Latest selectable date is yesterday at midnight, so today's still-open shift cannot
            // be picked; the limit is computed once when the page is built.
            dpShiftDate.MaximumDate = DateTime.Now.AddDays(-1).Date;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Title is set on every appearance, not once in the constructor.
            NavigationService.SetShellTitle(this, "Work Time History");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

    }
}
