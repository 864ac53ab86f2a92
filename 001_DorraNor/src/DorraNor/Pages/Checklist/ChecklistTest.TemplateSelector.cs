/*
 * Builds the checklist page in code: ten question-type templates feed a selector that renders each
 * bound QuestionAnswers item above a Save button, with a Busy-bound overlay.
 */
using DorraNor.Controls;
using DorraNor.DataTemplateSelectors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Checklist
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistTest : ContentPage
    {
        public ChecklistTest()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The busy indicator is added to the page grid after the body, so it draws above the body
        /// in their shared cell.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;

            var textTemplate = new DataTemplate(new TextTemplateLoader { root = this }.LoadDataTemplate);
            resources.Add("TextTemplate", textTemplate);
            var editorTemplate = new DataTemplate(new EditorTemplateLoader { root = this }.LoadDataTemplate);
            resources.Add("EditorTemplate", editorTemplate);
            var numberTemplate = new DataTemplate(new NumberTemplateLoader { root = this }.LoadDataTemplate);
            resources.Add("NumberTemplate", numberTemplate);
            var dateTemplate = new DataTemplate(new DateTemplateLoader { root = this }.LoadDataTemplate);
            resources.Add("DateTemplate", dateTemplate);
            var timeTemplate = new DataTemplate(new TimeTemplateLoader { root = this }.LoadDataTemplate);
            resources.Add("TimeTemplate", timeTemplate);
            var tickTemplate = new DataTemplate(new TickTemplateLoader { root = this }.LoadDataTemplate);
            resources.Add("TickTemplate", tickTemplate);
            var tickBoxesTemplate = new DataTemplate(new TickBoxesTemplateLoader { root = this }.LoadDataTemplate);
            resources.Add("TickBoxesTemplate", tickBoxesTemplate);
            var optionButtonsTemplate = new DataTemplate(new OptionButtonsTemplateLoader { root = this }.LoadDataTemplate);
            resources.Add("OptionButtonsTemplate", optionButtonsTemplate);
            var dropDownListTemplate = new DataTemplate(new DropDownListTemplateLoader { root = this }.LoadDataTemplate);
            resources.Add("DropDownListTemplate", dropDownListTemplate);
            var signatureTemplate = new DataTemplate(new SignatureTemplateLoader { root = this }.LoadDataTemplate);
            resources.Add("SignatureTemplate", signatureTemplate);

            var questionTypeTemplateSelector = new QuestionTypeTemplateSelector
            {
                TextTemplate = textTemplate,
                EditorTemplate = editorTemplate,
                NumberTemplate = numberTemplate,
                DateTemplate = dateTemplate,
                TimeTemplate = timeTemplate,
                TickTemplate = tickTemplate,
                TickBoxesTemplate = tickBoxesTemplate,
                OptionButtonsTemplate = optionButtonsTemplate,
                DropDownListTemplate = dropDownListTemplate,
                SignatureTemplate = signatureTemplate
            };
            resources.Add("questionTypeTemplateSelector", questionTypeTemplateSelector);

            var questionList = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            questionList.SetBinding(BindableLayout.ItemsSourceProperty, "QuestionAnswers");
            BindableLayout.SetItemTemplateSelector(questionList, questionTypeTemplateSelector);

            var scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = questionList
            };
            Grid.SetRow(scrollView, 0);

            var saveButton = new Button { Text = "Save" };
            Grid.SetRow(saveButton, 1);
            saveButton.Clicked += Button_Clicked;

            var bodyGrid = new Grid
            {
                Style = (Style)Application.Current.Resources["grid-body-content"]
            };
            bodyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            bodyGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            bodyGrid.Children.Add(scrollView);
            bodyGrid.Children.Add(saveButton);

            var busyIndicator = new BusyBinding();
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "Busy");
            busyIndicator.SetBinding(BindableObject.BindingContextProperty, ".");

            var pageGrid = new Grid
            {
                Style = (Style)Application.Current.Resources["page"]
            };
            pageGrid.Children.Add(bodyGrid);
            pageGrid.Children.Add(busyIndicator);

            Content = pageGrid;
        }
    }
}
