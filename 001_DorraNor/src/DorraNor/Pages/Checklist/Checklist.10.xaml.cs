using DorraNor.Pages.Checklist.ViewModels;
using DorraNor.Models;
using DorraNor.Resources;
using DorraNor.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorraNor.Today.Models;

namespace DorraNor.Pages.Checklist
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(ChecklistId), "checklistId")]
    [QueryProperty(nameof(SupervisorTeamLeaderEdit), "supervisorTeamLeaderEdit")]

    public partial class Checklist : ContentPage
    {
        /// <summary>
        /// Runs on every appearance, so the team selector is re-initialised each time the page is
        /// shown; the null-conditionals skip this when no view model is bound or the call returns
        /// no task.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((ChecklistViewModel)BindingContext)?.InitializeTeamSelector()?.ConfigureAwait(false);
        }

        /// <summary>
        /// Builds one question view per item; every binding path here is relative to that
        /// question's binding context.
        /// </summary>
        private View LoadAnswerChoicesTemplate()
        {
            var container = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5d
            };
            // Hides the whole question, including its header and footer, when the item's IsVisible
            // is false.
            container.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

            var header = new ChecklistAnswerHeader();
            header.SetBinding(BindableObject.BindingContextProperty, ".");
            container.Children.Add(header);

            var slOptions = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Binds to AnswerChoices.Value, while the error label reads AnswerChoices.Errors, so
            // options and their validation messages stay on the same property.
            slOptions.SetBinding(BindableLayout.ItemsSourceProperty, "AnswerChoices.Value");
            BindableLayout.SetItemTemplate(slOptions, new DataTemplate(LoadAnswerChoiceTemplate));
            container.Children.Add(slOptions);

            var errorLabel = new Label();
            errorLabel.SetBinding(Label.TextProperty, new Binding("AnswerChoices.Errors",
                converter: (IValueConverter)FindStaticResource("FirstValidationErrorConverter")));
            // Shows the label only when there are errors, so an empty error list takes no space.
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("AnswerChoices.Errors",
                converter: (IValueConverter)FindStaticResource("ValidationErrorVisibilityConverter")));
            errorLabel.Style = (Style)FindStaticResource("error");
            container.Children.Add(errorLabel);

            var footer = new ChecklistAnswerFooter();
            footer.SetBinding(BindableObject.BindingContextProperty, ".");
            container.Children.Add(footer);

            return container;
        }

        /// <summary>
        /// Looks in page resources first, then falls back to the application resources; the indexer
        /// there throws if the key is missing in both.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current?.Resources[key];
        }
    }
}
