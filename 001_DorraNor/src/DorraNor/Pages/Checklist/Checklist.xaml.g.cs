namespace DorraNor.Pages.Checklist {
    using Xamarin.Forms;
    using DorraNor.Bindings;
    using DorraNor.Controls;

    public partial class Checklist : ContentPage {

        private object LoadDataTemplate() {
            var answerLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5d
            };
            answerLayout.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

            var header = new ChecklistAnswerHeader();
            header.SetBinding(BindableObject.BindingContextProperty, ".");
            answerLayout.Children.Add(header);

            var timeLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            var timePicker = new ExtendedTimePicker();
            timePicker.SetValue(ExtendedTimePicker.PlaceholderProperty, "");
            timePicker.SetBinding(ExtendedTimePicker.NullableTimeProperty, "TimeValue.Value");
            timePicker.SetBinding(TimePicker.FormatProperty, "DisplayTimeFormat");
            timePicker.WidthRequest = 100d;
            timePicker.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");

            var disabledState = new VisualState { Name = "Disabled" };
            disabledState.Setters.Add(new Setter {
                Property = VisualElement.BackgroundColorProperty,
                Value = FindResource("colorSecondary")
            });
            var stateGroup = new VisualStateGroup();
            stateGroup.States.Add(disabledState);
            VisualStateManager.GetVisualStateGroups(timePicker).Add(stateGroup);
            timeLayout.Children.Add(timePicker);

            var clearImage = new Image {
                Source = new ImageSourceConverter().ConvertFromInvariantString("Delete.png") as ImageSource,
                WidthRequest = 36d,
                HeightRequest = 36d
            };
            clearImage.SetBinding(VisualElement.IsVisibleProperty, "CanEdit");
            var clearTap = new TapGestureRecognizer();
            clearTap.SetBinding(TapGestureRecognizer.CommandProperty, "ClearAnswerValueCommand");
            clearImage.GestureRecognizers.Add(clearTap);
            timeLayout.Children.Add(clearImage);

            answerLayout.Children.Add(timeLayout);

            var errorLabel = new Label();
            errorLabel.SetBinding(Label.TextProperty, "TimeValue.Errors",
                converter: (IValueConverter)FindResource("FirstValidationErrorConverter"));
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, "TimeValue.Errors",
                converter: (IValueConverter)FindResource("ValidationErrorVisibilityConverter"));
            errorLabel.Style = (Style)FindResource("error");
            answerLayout.Children.Add(errorLabel);

            var footer = new ChecklistAnswerFooter();
            footer.SetBinding(BindableObject.BindingContextProperty, ".");
            answerLayout.Children.Add(footer);

            return answerLayout;
        }

        private object FindResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
