/*
 * Shows a checklist page bound to a new ChecklistViewModel and, when its button is clicked, joins
 * each question's answer into one string and shows it in an alert.
 */
using System;

using DorraNor.ViewModels.Checklist;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Checklist
{
    public partial class ChecklistTest : ContentPage
    {
        private readonly ChecklistViewModel checklistViewModel;

        public ChecklistTest()
        {
            InitializeComponent();

            checklistViewModel = new ChecklistViewModel();

            BindingContext = checklistViewModel;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            string results = string.Empty;
            // Answers are read in QuestionAnswers order, and a non-empty text Value takes
            // precedence over a multi-choice id.
            foreach (ChecklistQuestionAnswerViewModel item in checklistViewModel.QuestionAnswers)
            {
                var answer = item.GetData();
                if (!string.IsNullOrEmpty(answer.Value))
                {
                    // Every entry is prefixed with a comma and a newline, so answers "a" then "b"
                    // give ",\na,\nb", starting with a comma.
                    results = $"{results},{Environment.NewLine}{answer.Value}";
                }
                else if (answer.ChecklistMultiChoiceAnswerId.HasValue)
                {
                    results = $"{results},{Environment.NewLine}{answer.ChecklistMultiChoiceAnswerId.Value}";
                }
                else
                {
                    results = $"{results},{Environment.NewLine}Selected CheckBoxes (TODO)";
                }
            }

            await DisplayAlert("Result", results, "Ok");
        }
    }
}
