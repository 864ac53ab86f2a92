using Plugin.Media;
using Plugin.Media.Abstractions;
using Syncfusion.Pdf.Parsing;
using DorraNor.Controls;
using DorraNor.ViewModels.Checklist;
using DorraNor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Checklist
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(ChecklistId), "checklistId")]
    [QueryProperty(nameof(SupervisorTeamLeaderEdit), "supervisorTeamLeaderEdit")]
    public partial class Checklist : ContentPage
    {
        public Checklist()
        {
            InitializeComponent();
            NavigationHelper.SetNavigationState();
            NavigationHelper.SetTextMode();

            BindingContext = new ChecklistViewModel();
        }

        /// <summary>
        /// Builds each question's document row in code; every binding path resolves against the
        /// item in the list, so that item must expose IsVisible, DocumentFileName and both document
        /// commands.
        /// </summary>
        private DataTemplate CreateChecklistQuestionDocumentTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 5d
                };
                container.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

                var answerHeader = new ChecklistAnswerHeader();
                // Passes the same question item on to the header, so it binds to the question
                // rather than to the page's view model.
                answerHeader.SetBinding(BindableObject.BindingContextProperty, ".");
                container.Children.Add(answerHeader);

                var documentGrid = new Grid
                {
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(130d) }
                    },
                    Margin = new Thickness(0d, 2d, 0d, 2d)
                };
                // The file-name row shows only when the converter maps DocumentFileName to true,
                // so a question without a document gets no load or open buttons; if the converter
                // key is not found the cast yields null and the raw string is bound instead.
                documentGrid.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("DocumentFileName", converter: FindStaticResource("StringToBooleanConverter") as IValueConverter));

                var fileNameLabel = new Label
                {
                    Style = FindStaticResource("dt") as Style,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(fileNameLabel, 0);
                Grid.SetColumn(fileNameLabel, 0);
                fileNameLabel.SetBinding(Label.TextProperty, "DocumentFileName");
                documentGrid.Children.Add(fileNameLabel);

                var buttons = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End
                };
                Grid.SetRow(buttons, 0);
                Grid.SetColumn(buttons, 1);

                // The text is a glyph from the "MIF" icon font, written as a surrogate pair, so it
                // needs that font to render.
                var loadButton = new Button
                {
                    FontFamily = "MIF",
                    Text = "\uDB83\uDDCB",
                    Style = FindStaticResource("btn-icon-default") as Style
                };
                loadButton.SetBinding(Button.CommandProperty, "LoadChecklistQuestionDocumentCommand");
                buttons.Children.Add(loadButton);

                var openButton = new Button
                {
                    FontFamily = "MIF",
                    Text = "\uDB80\uDFCB",
                    Style = FindStaticResource("btn-icon-default") as Style
                };
                openButton.SetBinding(Button.CommandProperty, "OpenChecklistQuestionDocumentCommand");
                buttons.Children.Add(openButton);

                documentGrid.Children.Add(buttons);
                container.Children.Add(documentGrid);

                return container;
            });
        }

        /// <summary>
        /// Looks in page resources first, then application resources, so a page-level key wins;
        /// returns null when neither has it, and callers' "as" casts then leave Style or converter
        /// unset.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
