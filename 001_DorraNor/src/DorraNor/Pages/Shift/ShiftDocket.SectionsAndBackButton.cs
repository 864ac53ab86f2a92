using System;
using RennoNia.Models;
using DorraNor.ViewModels;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Shift
{
    [QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
    public partial class ShiftDocket : ContentPage
    {
        #region Xamarin-Specific Code
        /// <summary>
        /// Builds the signature section in code when its host loads, binding it to the view model's
        /// SignatureDocketSection, then asks the view model to set up the signature and photo
        /// selection on the main thread once the view is in place.
        /// </summary>
        private async void SignatureSectionStackLayout_Loaded(object sender, EventArgs e)
        {
            if (sender is StackLayout stackLayout)
            {
                var template = (DataTemplate)Resources["SignatureSectionTemplate"];
                var view = (View)template.CreateContent();
                view.BindingContext = ((ShiftDocketViewModel)BindingContext).SignatureDocketSection;
                stackLayout.Children.Add(view);

                // Fix for the weird Xamarin "don't draw image" bug
                await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(() => ((ShiftDocketViewModel)BindingContext).InitializeSignatureAndPhotoSelection());
            }
        }

        private void PhotoDocketSection_Loaded(object sender, EventArgs e)
        {
            if (sender is StackLayout stackLayout)
            {
                var template = (DataTemplate)Resources["PhotoSectionTemplate"];
                var view = (View)template.CreateContent();
                view.BindingContext = ((ShiftDocketViewModel)BindingContext).PhotoDocketSection;
                stackLayout.Children.Add(view);
            }
        }

        private void OrderSectionStackLayout_Loaded(object sender, EventArgs e)
        {
            if (sender is StackLayout stackLayout)
            {
                var template = (DataTemplate)Resources["OrderSectionTemplate"];
                var view = (View)template.CreateContent();
                view.BindingContext = ((ShiftDocketViewModel)BindingContext).OrderDocketSection;
                stackLayout.Children.Add(view);
            }
        }

        /// <summary>
        /// Enable the ability to go backwards when they are on the sign off page to allow revisions to be made
        /// if needed.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ShiftDocketViewModel viewModel = (ShiftDocketViewModel)BindingContext;
            // While the next step is still working, the back press is consumed so the page is not
            // popped in the middle of it.
            if (viewModel.NextButtonStatus == TrippleStatusButtonState.Working)
            {
                return true;
            }

            // With one page or fewer there is nothing to step back through, so normal back
            // navigation applies.
            if (viewModel.Pages <= 1)
            {
                return base.OnBackButtonPressed();
            }

            // Steps back one PageStatus value; on the first page the index goes below zero, the
            // page stays put, and the back press is still consumed.
            int newPageIndex = (int)viewModel.CurrentPage - 1;
            if (newPageIndex >= 0)
            {
                viewModel.CurrentPage = (ShiftDocketViewModel.PageStatus)newPageIndex;
            }

            return true;

        }
        #endregion
    }
}
