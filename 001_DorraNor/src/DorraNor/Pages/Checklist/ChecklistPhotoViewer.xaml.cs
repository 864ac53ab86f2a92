/*
 * Shows checklist photos on a page with the Shell navigation bar hidden. The constructor creates
 * and binds its own view model, so callers pass the photos in through SetPhotos after
 * construction. Close goes back, and delete asks for confirmation before handing the tapped photo
 * to the view model.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DorraNor.Services;
using DorraNor.ViewModels.Checklist;

namespace DorraNor.Pages.Checklist
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistPhotoViewer : ContentPage
    {
        private readonly ChecklistPhotoViewerViewModel checklistPhotoViewerViewModel;

        public ChecklistPhotoViewer()
        {
            InitializeComponent();

            checklistPhotoViewerViewModel = new ChecklistPhotoViewerViewModel();
            this.BindingContext = checklistPhotoViewerViewModel;

            Shell.SetNavBarIsVisible(this, false);

            NavigationService.SetShellTitle(this, "Checklist Photos");
        }

        /// <summary>
        /// Assigns the caller's collection reference to the view model, replacing any earlier one.
        /// </summary>
        public void SetPhotos(MvvmHelpers.ObservableRangeCollection<ChecklistAnswerPhotoViewModel> checklistPhotos)
        {
            checklistPhotoViewerViewModel.ChecklistPhotos = checklistPhotos;
        }

        private async void btnClose_Clicked(object sender, EventArgs e)
        {
            // In Shell routing, ".." means go back one page.
            await NavigationService.NavigateTo("..");
        }

        private async void btnDeletePhoto_Clicked(object sender, EventArgs e)
        {
            // True only when the user picks "Yes".
            var result = await DisplayAlert("Delete Photo", "Are you sure you want to delete this photo?", "Yes", "No");

            if (result)
            {
                // If the CommandParameter is not a ChecklistAnswerPhotoViewModel, this yields null
                // and nothing is deleted.
                var checklistAnswerPhotoViewModel = (sender as Button).CommandParameter as ChecklistAnswerPhotoViewModel;

                if (checklistAnswerPhotoViewModel != null)
                {
                    checklistPhotoViewerViewModel.DeletePhoto(checklistAnswerPhotoViewModel);
                }
            }
        }
    }
}
