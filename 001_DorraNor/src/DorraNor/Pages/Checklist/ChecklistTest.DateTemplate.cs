/*
 * Builds, in code, the item template for the checklist page's questions. Each item shows a
 * question label, a date picker that appears for only one answer type, a camera icon that runs the
 * item's photo command, and the captured photo. Every control binds to an item property by name,
 * so items must expose QuestionText, DateValue, ChecklistAnswerTypeID, AllowPhotos,
 * StartCameraCommand and ImagePath. The style and the converter come from FindStaticResource,
 * which checks the page's resources before the application's.
 */
using DorraNor.Bindings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Checklist
{
    [XamlFilePath("Pages/Checklist/ChecklistTest.xaml")]
    public partial class ChecklistTest : ContentPage
    {
        private DataTemplate CreateQuestionTemplate()
        {
            // The factory runs each time the template is instantiated, so every item gets its own
            // set of controls and bindings.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 5d
                };

                var questionLabel = new Label();
                questionLabel.SetBinding(Label.TextProperty, "QuestionText");
                // If the "dt" key is found in neither resource dictionary, the cast yields null
                // and the label keeps its default style.
                questionLabel.Style = (Style)FindStaticResource("dt");
                questionLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                layout.Children.Add(questionLabel);

                var datePicker = new ExtendedDatePicker();
                datePicker.SetValue(ExtendedDatePicker.PlaceholderProperty, "");
                datePicker.SetBinding(ExtendedDatePicker.NullableDateProperty, "DateValue");
                datePicker.Format = "dd/MM/yyyy";
                datePicker.WidthRequest = 110d;
                // Hidden by default. The trigger shows the picker only while the bound answer type
                // matches "4", and hides it again once the value stops matching.
                datePicker.IsVisible = false;
                var dateTrigger = new DataTrigger(typeof(ExtendedDatePicker))
                {
                    Binding = new Binding("ChecklistAnswerTypeID"),
                    Value = "4"
                };
                dateTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
                datePicker.Triggers.Add(dateTrigger);
                layout.Children.Add(datePicker);

                var cameraImage = new Image
                {
                    Source = "Camera.png",
                    WidthRequest = 25d,
                    HeightRequest = 25d
                };
                cameraImage.SetBinding(VisualElement.IsVisibleProperty, "AllowPhotos");
                cameraImage.HorizontalOptions = LayoutOptions.Start;
                var cameraTap = new TapGestureRecognizer();
                cameraTap.SetBinding(TapGestureRecognizer.CommandProperty, "StartCameraCommand");
                cameraImage.GestureRecognizers.Add(cameraTap);
                layout.Children.Add(cameraImage);

                var photoImage = new Image();
                // The converter turns the stored image path into an image source.
                photoImage.SetBinding(Image.SourceProperty, new Binding("ImagePath", BindingMode.TwoWay, (IValueConverter)FindStaticResource("ImagePathToImageSourceConverter")));
                photoImage.Aspect = Aspect.AspectFill;
                layout.Children.Add(photoImage);

                return layout;
            });
        }

        /// <summary>
        /// Page-level entries win over application-level ones with the same key. Returns null when
        /// neither dictionary has the key.
        /// </summary>
        private object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
