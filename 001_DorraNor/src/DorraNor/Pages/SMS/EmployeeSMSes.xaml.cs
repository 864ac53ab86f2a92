/*
 * Page that builds one EmployeeSMSViewModel as its binding context, then on each appearance sets
 * the shell title and calls GetEmployeeSMSModel on that same view model.
 */
using DorraNor.ViewModels.SMS;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.SMS
{
    public partial class EmployeeSMSes : ContentPage
    {
        #region [Private Variables]

        private readonly EmployeeSMSViewModel employeeSMSViewModel;

        #endregion [Private Variables]

        #region [Public Variables]

        public EmployeeSMSes()
        {
            InitializeComponent();

            // Created once per page instance, so every later appearance reuses this view model
            // rather than a new one.
            employeeSMSViewModel = new EmployeeSMSViewModel();

            BindingContext = employeeSMSViewModel;
        }

        #endregion [Public Variables]

        #region [Method Overrides]

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Services.NavigationService.SetShellTitle(this, "Messages");

            // Runs on every appearance, not just the first, so returning to the page calls it
            // again.
            employeeSMSViewModel.GetEmployeeSMSModel();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        #endregion [Method Overrides]
    }
}
