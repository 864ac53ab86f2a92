/*
 * Shows one image from a file path on a page with the Shell navigation bar hidden. Callers
 * construct the page and then call LoadImage, which hides the message label or shows it with the
 * exception text. The close button navigates to "..".
 */
using System;
using DorraNor.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Core
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageViewer : ContentPage
    {
        public ImageViewer()
        {
            InitializeComponent();
            Shell.SetNavBarIsVisible(this, false);
            NavigationService.SetShellTitle(this, "Image Viewer");
        }

        public void LoadImage(string filePath)
        {
            // Clearing the label first keeps an earlier failure message from staying visible when
            // the page loads another image.
            lblMessage.Text = string.Empty;
            lblMessage.IsVisible = false;

            try
            {
                img.Source = ImageSource.FromFile(filePath);
            }
            catch (Exception e)
            {
                lblMessage.Text = "Failed to load image. " + e.Message;
                lblMessage.IsVisible = true;
            }
        }

        private async void btnClose_Clicked(object sender, EventArgs e)
        {
            // ".." is passed as a relative route to return from this page.
            await NavigationService.NavigateTo("..");
        }
    }
}
