using System.Collections.Generic;
using SignaturePad.Forms;
using DorraNor.Behaviors;
using Xamarin.Forms;

namespace DorraNor.Pages.Checklist
{
    public partial class ChecklistTest : ContentPage
    {
        private sealed partial class eb
        {
            /// <summary>
            /// Builds one signature checklist item: question, pad, edit and camera icons, then the
            /// photo preview, stacked vertically in that order.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var stackLayout1 = new StackLayout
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
                stackLayout1.Children.Add(label);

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
                // Strokes can only be drawn while IsSignatureEnabled is true; the edit icon's
                // command is what toggles it.
                signaturePadView.SetBinding(VisualElement.IsEnabledProperty, "IsSignatureEnabled");

                // Both StrokeCompleted and Cleared route to the same command, so the view model
                // hears of every change, including clearing the pad back to empty.
                var eventToCommandBehavior = new EventToCommandBehavior();
                eventToCommandBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "StrokeCompleted");
                eventToCommandBehavior.SetBinding(EventToCommandBehavior.CommandProperty,
                                                  "SignaturePadViewSignatureChangedCommand");
                signaturePadView.Behaviors.Add(eventToCommandBehavior);

                var eventToCommandBehavior1 = new EventToCommandBehavior();
                eventToCommandBehavior1.SetValue(EventToCommandBehavior.EventNameProperty, "Cleared");
                eventToCommandBehavior1.SetBinding(EventToCommandBehavior.CommandProperty,
                                                   "SignaturePadViewSignatureChangedCommand");
                signaturePadView.Behaviors.Add(eventToCommandBehavior1);
                stackLayout1.Children.Add(signaturePadView);

                var stackLayout = new StackLayout
                {
                    Orientation       = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var image1 = new Image
                {
                    Source        = "Edit.png",
                    WidthRequest  = 25.0,
                    HeightRequest = 25.0
                };
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "EditSignatureCommand");
                image1.GestureRecognizers.Add(tapGestureRecognizer);

                // The trigger value is the string "True"; Xamarin.Forms converts it to the bound
                // property's type before comparing, so a bool IsSignatureEnabled matches, and
                // while it holds the icon shows Save.png, otherwise the default Edit.png.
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
                image1.Triggers.Add(dataTrigger);
                stackLayout.Children.Add(image1);

                var image2 = new Image
                {
                    Source            = "Camera.png",
                    WidthRequest      = 25.0,
                    HeightRequest     = 25.0,
                    HorizontalOptions = LayoutOptions.Start
                };
                // The camera button stays in the row but is hidden unless AllowPhotos is true.
                image2.SetBinding(VisualElement.IsVisibleProperty, "AllowPhotos");
                var tapGestureRecognizer1 = new TapGestureRecognizer();
                tapGestureRecognizer1.SetBinding(TapGestureRecognizer.CommandProperty, "StartCameraCommand");
                image2.GestureRecognizers.Add(tapGestureRecognizer1);
                stackLayout.Children.Add(image2);
                stackLayout1.Children.Add(stackLayout);

                var image3 = new Image();
                var converter = (IValueConverter)FindStaticResource("ImagePathToImageSourceConverter");
                // ImagePath goes through the converter to become an image source; AspectFill then
                // fills the image bounds and may crop the photo.
                image3.SetBinding(Image.SourceProperty, new Binding("ImagePath", converter: converter));
                image3.Aspect = Aspect.AspectFill;
                stackLayout1.Children.Add(image3);
                return stackLayout1;
            }

            private object FindStaticResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    // Resources are searched in the order parentValues yields them, so the first
                    // element that defines the key wins and shadows later ones and the application
                    // dictionary.
                    if (parent is VisualElement element && element.Resources != null
                        && element.Resources.TryGetValue(key, out var value))
                        return value;
                }

                var applicationResources = Application.Current?.Resources;
                if (applicationResources != null && applicationResources.TryGetValue(key, out var applicationValue))
                    return applicationValue;

                // A missing key fails loudly instead of returning null, so a misnamed style or
                // converter stops the template from building.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
