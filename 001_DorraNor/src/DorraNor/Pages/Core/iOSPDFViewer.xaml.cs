/*
 * Page that hides the Shell navigation bar and shows a PDF by handing a file path to its
 * TestViewModel, reporting any failure in a message label; its close button passes ".." to
 * NavigationService.
 */
using System;
using DorraNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorraNor.Services;

namespace DorraNor.Pages.Core
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class iOSPDFViewer : ContentPage
    {
        public iOSPDFViewer()
        {
            InitializeComponent();
            Shell.SetNavBarIsVisible(this, false);
            BindingContext = new TestViewModel();
        }

        public void LoadPDF(string filePath)
        {
            // Reset the message
            lblMessage.Text = string.Empty;
            // Clears any error left by an earlier failed load before trying again.
            lblMessage.IsVisible = false;

            // Load the PDF
            try
            {
                // If BindingContext is not a TestViewModel, vm is null and the next line throws,
                // which the catch reports.
                var vm = (BindingContext as TestViewModel);
                vm.FilePath = filePath;
            }
            catch (Exception ex)
            {
                lblMessage.Text = "Failed to load image. " + ex.Message;
                lblMessage.IsVisible = true;
            }
        }

        private async void btnClose_Clicked(object sender, EventArgs e)
        {
            await NavigationService.NavigateTo("..");
        }
    }
}
