/*
 * Builds, in code, the view for a single checklist question: a vertical stack whose label,
 * checkbox, camera icon and photo all bind by property name to the current binding context. The
 * checkbox starts hidden, and a data trigger shows it only for one answer-type value. Tapping the
 * camera icon runs a bound command. Resource lookup tries the page's dictionary first, then the
 * application's, and throws if neither has the key, so the "dt" style and the image-path converter
 * must be registered before the view is built.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Plugin.Media;
using Plugin.Media.Abstractions;
using DorraNor.Data;
using DorraNor.Models;
using DorraNor.Pages.Signature;
using Xamarin.Forms;
using SignaturePad;
using NodaTime;
using SkiaSharp;
using MvvmHelpers;

namespace DorraNor.Pages.Checklist
{
    public partial class ChecklistTest : ContentPage
    {
        private View CreateQuestionView()
        {
            var questionView = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5d
            };

            var questionLabel = new Label
            {
                Style = (Style)FindStaticResource("dt"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            questionLabel.SetBinding(Label.TextProperty, "QuestionText");
            questionView.Children.Add(questionLabel);

            var booleanCheckBox = new CheckBox
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            booleanCheckBox.SetBinding(CheckBox.IsCheckedProperty, "BooleanValue");
            // The setter applies only while the bound answer type matches "6"; once it stops
            // matching, the checkbox falls back to its hidden default.
            var booleanAnswerTrigger = new DataTrigger(typeof(CheckBox))
            {
                Binding = new Binding("ChecklistAnswerTypeID"),
                Value = "6"
            };
            booleanAnswerTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.IsVisibleProperty,
                Value = true
            });
            booleanCheckBox.Triggers.Add(booleanAnswerTrigger);
            questionView.Children.Add(booleanCheckBox);

            var cameraIcon = new Image
            {
                Source = ImageSource.FromFile("Camera.png"),
                WidthRequest = 25d,
                HeightRequest = 25d,
                HorizontalOptions = LayoutOptions.Start
            };
            // The icon is shown only when the question allows photos.
            cameraIcon.SetBinding(VisualElement.IsVisibleProperty, "AllowPhotos");
            var cameraTap = new TapGestureRecognizer();
            cameraTap.SetBinding(TapGestureRecognizer.CommandProperty, "StartCameraCommand");
            cameraIcon.GestureRecognizers.Add(cameraTap);
            questionView.Children.Add(cameraIcon);

            var photoImage = new Image
            {
                Aspect = Aspect.AspectFill
            };
            // The converter is fetched while the view is being built, so a missing resource throws
            // here rather than later during binding.
            photoImage.SetBinding(Image.SourceProperty,
                new Binding("ImagePath", converter: (IValueConverter)FindStaticResource("ImagePathToImageSourceConverter")));
            questionView.Children.Add(photoImage);

            return questionView;
        }

        /// <summary>
        /// If both dictionaries hold the same key, the page's value wins.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
