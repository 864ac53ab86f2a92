using DorraNor.Controls;
using Xamarin.Forms;

namespace DorraNor.Pages.Checklist
{
    [QueryProperty("ChecklistId", "checklistId")]
    [QueryProperty("SupervisorTeamLeaderEdit", "supervisorTeamLeaderEdit")]
    public partial class Checklist : ContentPage
    {
        /// <summary>
        /// Builds the visual tree for one checklist question; returned as object so it can serve as
        /// a DataTemplate factory, called once per templated item.
        /// </summary>
        object LoadDataTemplate()
        {
            var answerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5d
            };
            // Hidden questions collapse the whole block, header, picker, error and footer
            // together.
            answerLayout.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

            var header = new ChecklistAnswerHeader();
            // Rebinds to the item itself so the header control sees the question, not whatever
            // context it would otherwise inherit.
            header.SetBinding(BindableObject.BindingContextProperty, ".");
            answerLayout.Children.Add(header);

            var picker = new Picker
            {
                Title = "---Select---"
            };
            picker.SetBinding(Picker.ItemsSourceProperty, "AnswerChoices.Value");
            picker.ItemDisplayBinding = new Binding("Text");
            picker.SetBinding(Picker.SelectedItemProperty, "SelectedChoice.Value");
            // A missing key yields null, which clears the style rather than throwing.
            picker.Style = (Style)FindStaticResource("selectpicker");
            picker.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");

            // Only a Disabled state is declared; the greyed background applies whenever CanEdit is
            // false.
            var disabledState = new VisualState { Name = "Disabled" };
            disabledState.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = FindStaticResource("colorSecondary")
            });
            var stateGroup = new VisualStateGroup();
            stateGroup.States.Add(disabledState);
            VisualStateManager.GetVisualStateGroups(picker).Add(stateGroup);
            answerLayout.Children.Add(picker);

            var errorLabel = new Label();
            // Only the first validation error is shown; visibility is bound separately so the
            // label takes no space when there are none.
            errorLabel.SetBinding(Label.TextProperty, new Binding("SelectedChoice.Errors",
                converter: (IValueConverter)FindStaticResource("FirstValidationErrorConverter")));
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedChoice.Errors",
                converter: (IValueConverter)FindStaticResource("ValidationErrorVisibilityConverter")));
            errorLabel.Style = (Style)FindStaticResource("error");
            answerLayout.Children.Add(errorLabel);

            var footer = new ChecklistAnswerFooter();
            footer.SetBinding(BindableObject.BindingContextProperty, ".");
            answerLayout.Children.Add(footer);

            return answerLayout;
        }

        /// <summary>
        /// Page resources take precedence over application resources; returns null when neither
        /// holds the key.
        /// </summary>
        object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
