/*
 * Builds the row template for a checklist question list, where each row's controls bind to
 * properties of the item it shows. A row stacks the question label, a numeric entry, a camera icon
 * and a photo preview. The entry appears only for one answer type, the camera icon follows the
 * item's AllowPhotos value, and tapping the icon runs the item's StartCameraCommand. The style and
 * converter are looked up by key, first in the page's resources and then in the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.Media;
using Plugin.Media.Abstractions;

using Microsoft.AppCenter.Analytics;

using DorraNor.Bindings;
using DorraNor.DataTemplateSelectors;

namespace DorraNor.Pages.Checklist
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistTest : ContentPage
    {
        public ChecklistTest()
        {
            // Loads the XAML-defined content and page resources, which FindStaticResource searches
            // first.
            InitializeComponent();
        }

        private DataTemplate CreateQuestionTemplate()
        {
            // The factory runs each time the template creates a row, so every row gets its own
            // controls and repeats the resource lookups.
            return new DataTemplate(() =>
            {
                var questionLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 5d
                };

                var questionLabel = new Label();
                questionLabel.SetBinding(Label.TextProperty, "QuestionText");
                // If "dt" is found in neither dictionary, the cast of null leaves the label with
                // no style.
                questionLabel.Style = (Style)FindStaticResource("dt");
                questionLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                questionLayout.Children.Add(questionLabel);

                // Starts hidden; only the trigger below makes it visible.
                var numberEntry = new Entry
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    IsVisible = false,
                    Keyboard = Keyboard.Numeric
                };
                numberEntry.SetBinding(Entry.TextProperty, "NumberValue");
                // While ChecklistAnswerTypeID matches "3" the setter shows the entry, and when it
                // stops matching IsVisible returns to false.
                var numericAnswerTrigger = new DataTrigger(typeof(Entry))
                {
                    Binding = new Binding("ChecklistAnswerTypeID"),
                    Value = "3"
                };
                numericAnswerTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.IsVisibleProperty,
                    Value = true
                });
                numberEntry.Triggers.Add(numericAnswerTrigger);
                questionLayout.Children.Add(numberEntry);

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
                questionLayout.Children.Add(cameraImage);

                var photoImage = new Image();
                // The converter turns the stored ImagePath into an image source; if its key is
                // missing, the binding has no converter.
                photoImage.SetBinding(Image.SourceProperty, new Binding(
                    "ImagePath",
                    BindingMode.TwoWay,
                    (IValueConverter)FindStaticResource("ImagePathToImageSourceConverter")));
                photoImage.Aspect = Aspect.AspectFill;
                questionLayout.Children.Add(photoImage);

                return questionLayout;
            });
        }

        private object FindStaticResource(string key)
        {
            object value;
            // Page resources win over application resources with the same key, and the method
            // returns null when neither has it.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
