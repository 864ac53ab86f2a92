/*
 * Builds in code the view tree for a checklist question that takes a signature: a label, a
 * signature pad, an icon row with edit and camera actions, and a photo image. Every control gets
 * its data through bindings by path name, so the layout only works once its binding context
 * exposes those properties and commands. Styles and the photo converter are looked up by key,
 * first among parentValues and then in application resources, and a missing key throws while the
 * template is built.
 */
using System.Collections.Generic;
using SignaturePad.Forms;
using DorraNor.Behaviors;
using Xamarin.Forms;

namespace DorraNor.Pages.Checklist
{
    public partial class ChecklistTest : ContentPage
    {
        private sealed partial class SignatureTemplateLoader
        {
            /// <summary>
            /// Returns a new tree on each call, so every item rendered from the template gets its
            /// own controls and bindings, and only resources looked up by key are shared.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var questionLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions   = LayoutOptions.StartAndExpand,
                    Orientation       = StackOrientation.Vertical,
                    Spacing           = 5.0
                };

                var label = new Label
                {
                    Style             = (Style)FindStaticResource("dt"),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                label.SetBinding(Label.TextProperty, "QuestionText");
                questionLayout.Children.Add(label);

                var signaturePadView = new SignaturePadView
                {
                    SignatureLineColor = Color.Black,
                    BackgroundColor    = Color.White,
                    StrokeColor        = Color.Black,
                    StrokeWidth        = 3f,
                    PromptText         = "",
                    CaptionText        = "",
                    ClearText          = "Clear",
                    HorizontalOptions  = LayoutOptions.FillAndExpand,
                    VerticalOptions    = LayoutOptions.StartAndExpand,
                    HeightRequest      = 150.0
                };
                // The pad can only be drawn on while the context reports signing as enabled, and
                // the edit/save icon below switches that state through its command.
                signaturePadView.SetBinding(VisualElement.IsEnabledProperty, "IsSignatureEnabled");

                // Stroke completion and clearing both invoke the same command, so the bound
                // context hears of every change to the drawn signature, including its removal.
                var strokeCompletedBehavior = new EventToCommandBehavior();
                strokeCompletedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "StrokeCompleted");
                strokeCompletedBehavior.SetBinding(EventToCommandBehavior.CommandProperty,
                                                  "SignaturePadViewSignatureChangedCommand");
                signaturePadView.Behaviors.Add(strokeCompletedBehavior);

                var clearedBehavior = new EventToCommandBehavior();
                clearedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Cleared");
                clearedBehavior.SetBinding(EventToCommandBehavior.CommandProperty,
                                                   "SignaturePadViewSignatureChangedCommand");
                signaturePadView.Behaviors.Add(clearedBehavior);
                questionLayout.Children.Add(signaturePadView);

                var iconRow = new StackLayout
                {
                    Orientation       = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var editIcon = new Image
                {
                    Source        = "Edit.png",
                    WidthRequest  = 25.0,
                    HeightRequest = 25.0
                };
                var editTap = new TapGestureRecognizer();
                editTap.SetBinding(TapGestureRecognizer.CommandProperty, "EditSignatureCommand");
                editIcon.GestureRecognizers.Add(editTap);

                // While IsSignatureEnabled matches "True" the icon shows Save.png, and when it
                // stops matching the trigger restores the Edit.png source set above, so one icon
                // acts as both edit and save.
                var dataTrigger = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("IsSignatureEnabled"),
                    Value   = "True"
                };
                var setter = new Setter
                {
                    Property = Image.SourceProperty,
                    Value    = new ImageSourceConverter().ConvertFromInvariantString("Save.png")
                };
                dataTrigger.Setters.Add(setter);
                editIcon.Triggers.Add(dataTrigger);
                iconRow.Children.Add(editIcon);

                var cameraIcon = new Image
                {
                    Source            = "Camera.png",
                    WidthRequest      = 25.0,
                    HeightRequest     = 25.0,
                    HorizontalOptions = LayoutOptions.Start
                };
                // Hidden unless the context allows photos, and while hidden its tap cannot be
                // reached.
                cameraIcon.SetBinding(VisualElement.IsVisibleProperty, "AllowPhotos");
                var cameraTap = new TapGestureRecognizer();
                cameraTap.SetBinding(TapGestureRecognizer.CommandProperty, "StartCameraCommand");
                cameraIcon.GestureRecognizers.Add(cameraTap);
                iconRow.Children.Add(cameraIcon);
                questionLayout.Children.Add(iconRow);

                var photoImage = new Image();
                var converter = (IValueConverter)FindStaticResource("ImagePathToImageSourceConverter");
                // The stored path goes through the converter found by key to become an image
                // source, so that key must resolve or building the template throws.
                photoImage.SetBinding(Image.SourceProperty, new Binding("ImagePath", converter: converter));
                photoImage.Aspect = Aspect.AspectFill;
                questionLayout.Children.Add(photoImage);
                return questionLayout;
            }

            /// <summary>
            /// Returns the first match from a VisualElement's own resources, taking parentValues in
            /// order, so earlier entries override later ones and entries that are not visual
            /// elements are skipped. Application resources are the fallback, and a key found
            /// nowhere raises KeyNotFoundException instead of returning null.
            /// </summary>
            private object FindStaticResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null
                        && element.Resources.TryGetValue(key, out var value))
                        return value;
                }

                var applicationResources = Application.Current?.Resources;
                if (applicationResources != null && applicationResources.TryGetValue(key, out var applicationValue))
                    return applicationValue;

                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
