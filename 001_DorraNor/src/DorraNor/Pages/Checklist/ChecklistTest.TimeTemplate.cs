/*
 * Builds a checklist page and a per-question item template showing the question text, a time
 * picker, a camera icon and a photo. The template's bindings read QuestionText, TimeValue,
 * ChecklistAnswerTypeID, AllowPhotos, StartCameraCommand and ImagePath from each item's binding
 * context. Styles and converters come from FindResource, which checks the page's resources before
 * the application's.
 */
using DorraNor.Bindings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Checklist
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistTest : ContentPage
    {
        public ChecklistTest()
        {
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Xamarin.Forms.BindableObject.SetBinding(BindableProperty, BindingBase, string)' is unsupported on: 'android', 'ios', 'maccatalyst', 'tvos'
            InitializeComponent();
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'Xamarin.Forms.BindableObject.SetBinding(BindableProperty, BindingBase, string)' is unsupported on: 'android', 'ios', 'maccatalyst', 'tvos'
        }

        /// <summary>
        /// The factory lambda runs once for each item the list creates, so every item gets its own
        /// controls with its own bindings.
        /// </summary>
        private DataTemplate CreateQuestionTemplate()
        {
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
                questionLabel.Style = (Style)FindResource("dt");
                questionLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                layout.Children.Add(questionLabel);

                var timePicker = new ExtendedTimePicker();
                // An empty placeholder leaves the picker blank while TimeValue has no time.
                timePicker.SetValue(ExtendedTimePicker.PlaceholderProperty, "");
                timePicker.SetBinding(ExtendedTimePicker.NullableTimeProperty, "TimeValue");
                timePicker.Format = "HH:mm";
                timePicker.WidthRequest = 80d;
                // The picker starts hidden; only the trigger below shows it.
                timePicker.IsVisible = false;
                // While ChecklistAnswerTypeID matches "5", the trigger's setter makes the picker
                // visible; when the value stops matching, the setter is removed and IsVisible
                // falls back to false.
                var timeTrigger = new DataTrigger(typeof(ExtendedTimePicker))
                {
                    Binding = new Binding("ChecklistAnswerTypeID"),
                    Value = "5"
                };
                timeTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
                timePicker.Triggers.Add(timeTrigger);
                layout.Children.Add(timePicker);

                var cameraImage = new Image
                {
                    Source = "Camera.png",
                    WidthRequest = 25d,
                    HeightRequest = 25d
                };
                // The camera icon is shown only when the item's AllowPhotos is true.
                cameraImage.SetBinding(VisualElement.IsVisibleProperty, "AllowPhotos");
                cameraImage.HorizontalOptions = LayoutOptions.Start;
                var cameraTap = new TapGestureRecognizer();
                // Tapping the icon runs the item's own StartCameraCommand.
                cameraTap.SetBinding(TapGestureRecognizer.CommandProperty, "StartCameraCommand");
                cameraImage.GestureRecognizers.Add(cameraTap);
                layout.Children.Add(cameraImage);

                var photoImage = new Image();
                // The converter found under "ImagePathToImageSourceConverter" turns the ImagePath
                // value into the image source.
                photoImage.SetBinding(Image.SourceProperty, new Binding("ImagePath", BindingMode.TwoWay,
                    (IValueConverter)FindResource("ImagePathToImageSourceConverter")));
                photoImage.Aspect = Aspect.AspectFill;
                layout.Children.Add(photoImage);

                return layout;
            });
        }

        /// <summary>
        /// A key defined on the page takes precedence over one of the same name in the application
        /// resources.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
