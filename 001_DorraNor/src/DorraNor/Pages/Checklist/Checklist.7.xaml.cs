namespace DorraNor.Pages.Checklist
{
    using Xamarin.Forms;

    /// <summary>
    /// Checklist page.
    /// </summary>
    public partial class Checklist : ContentPage
    {
        /// <summary>
        /// Builds the view of a boolean (check box) answer.
        /// </summary>
        /// <returns>The answer view.</returns>
        View CreateBooleanAnswerView()
        {
            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5d
            };
            // Hiding the question hides the whole row, header and footer included, not just the
            // checkbox.
            layout.SetBinding(IsVisibleProperty, "IsVisible");

            var header = new DorraNor.Controls.ChecklistAnswerHeader();
            // "." hands the header the row's own binding context, so it binds to the same answer
            // item as the checkbox.
            header.SetBinding(BindingContextProperty, ".");
            layout.Children.Add(header);

            var checkBox = new Xamarin.Forms.CheckBox
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            checkBox.SetBinding(Xamarin.Forms.CheckBox.IsCheckedProperty, "BooleanValue.Value");
            checkBox.SetBinding(IsEnabledProperty, "CanEdit");

            // The name must be "Disabled" exactly; the visual state manager applies it when
            // IsEnabled is false, which here follows CanEdit.
            var disabledState = new VisualState { Name = "Disabled" };
            disabledState.Setters.Add(new Setter
            {
                Property = Xamarin.Forms.CheckBox.ColorProperty,
                Value = FindTemplateResource("colorSecondary")
            });

            var stateGroup = new VisualStateGroup();
            stateGroup.States.Add(disabledState);
            // Only the colour changes in the disabled state; other checkbox properties keep their
            // normal values.
            VisualStateManager.GetVisualStateGroups(checkBox).Add(stateGroup);
            layout.Children.Add(checkBox);

            var errorLabel = new Xamarin.Forms.Label();
            errorLabel.SetBinding(
                Xamarin.Forms.Label.TextProperty,
                new Binding("BooleanValue.Errors", converter: (IValueConverter)FindTemplateResource("FirstValidationErrorConverter")));
            // The line shows only while the converter reports errors, so an error-free answer
            // takes no space.
            errorLabel.SetBinding(
                IsVisibleProperty,
                new Binding("BooleanValue.Errors", converter: (IValueConverter)FindTemplateResource("ValidationErrorVisibilityConverter")));
            errorLabel.Style = (Style)FindTemplateResource("error");
            layout.Children.Add(errorLabel);

            var footer = new DorraNor.Controls.ChecklistAnswerFooter();
            footer.SetBinding(BindingContextProperty, ".");
            layout.Children.Add(footer);

            return layout;
        }

        /// <summary>
        /// Looks up a resource on the page first, then on the application.
        /// </summary>
        /// <param name="key">The resource key.</param>
        /// <returns>The resource, or null if none is found.</returns>
        object FindTemplateResource(string key)
        {
            // Page resources win over application resources with the same key.
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value;
            }

            // Application.Current may be null, and the null-conditional check avoids throwing
            // then.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            // Callers cast this result, and a null cast yields a null converter or style.
            return null;
        }
    }
}
