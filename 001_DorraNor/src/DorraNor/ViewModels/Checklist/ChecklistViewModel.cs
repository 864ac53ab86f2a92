/*
 * Fills a checklist screen with a fixed set of sample questions, one for each answer type number 1
 * through 10. The constructor creates an empty QuestionAnswers collection and then calls
 * Initialize. Initialize builds the questions in a plain list and hands them to the bound
 * collection in one call. Three hard-coded choice lists are attached to the multi-checkbox,
 * radio-button and picker questions. Nothing is loaded from elsewhere, so every instance starts
 * with the same fourteen questions in the same order.
 */
using System;
using System.Collections.Generic;
using MvvmHelpers;
using MvvmHelpers.Interfaces;
using DorraNor.Models;

namespace DorraNor.ViewModels.Checklist
{
    /// <summary>
    /// Exposes a single bindable list of question view models; all content comes from Initialize,
    /// and nothing else in the class changes it.
    /// </summary>
    public class ChecklistViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for QuestionAnswers; it is null until the constructor assigns the first
        /// collection.
        /// </summary>
        ObservableRangeCollection<ChecklistQuestionAnswerViewModel> _questionAnswers;
        public ObservableRangeCollection<ChecklistQuestionAnswerViewModel> QuestionAnswers
        {
            get { return _questionAnswers; }
            set
            {
                // The static Object.Equals also handles null, so assigning null while the field is
                // already null does nothing. The collection type keeps reference equality, so only
                // a different instance raises the change event. Changes to items inside the same
                // instance are reported by the collection itself, not by this setter.
                if (Object.Equals(_questionAnswers, value))
                    return;

                _questionAnswers = value;
                // With no argument, the caller's member name is taken as the property name, so
                // bindings on QuestionAnswers refresh when a new collection is assigned.
                OnPropertyChanged();
            }
        }

        public ChecklistViewModel()
        {
            // This must run before Initialize, because Initialize calls ReplaceRange on
            // QuestionAnswers; if the order were reversed, that call would find a null collection
            // and throw a NullReferenceException.
            QuestionAnswers = new ObservableRangeCollection<ChecklistQuestionAnswerViewModel>();
            Initialize();
        }

        /// <summary>
        /// Builds all questions in a local list first and pushes them to the bound collection once
        /// at the end, so the view sees one update instead of one per question.
        /// </summary>
        void Initialize()
        {
            // The order of Add calls is the display order: types 1 to 6 first, then the three
            // choice-based types 7 to 9, then the two signature questions.
            List<ChecklistQuestionAnswerViewModel> questions = new List<ChecklistQuestionAnswerViewModel>();
            questions.Add(new ChecklistQuestionAnswerViewModel { QuestionText = "Text", ChecklistAnswerTypeID = 1 });
            questions.Add(new ChecklistQuestionAnswerViewModel { QuestionText = "Multiline Text", ChecklistAnswerTypeID = 2 });
            questions.Add(new ChecklistQuestionAnswerViewModel { QuestionText = "Number", ChecklistAnswerTypeID = 3 });
            questions.Add(new ChecklistQuestionAnswerViewModel { QuestionText = "Date", ChecklistAnswerTypeID = 4 });
            questions.Add(new ChecklistQuestionAnswerViewModel { QuestionText = "Time", ChecklistAnswerTypeID = 5 });
            // Only this question and the Picker question set AllowPhotos to true; the two
            // signature questions set it to false explicitly.
            questions.Add(new ChecklistQuestionAnswerViewModel { QuestionText = "Checkbox", ChecklistAnswerTypeID = 6, AllowPhotos = true });
            // Twenty choices: A to E repeated four times. Every entry carries Id 1 and ItemGroup
            // "1", so Id and group do not tell one entry from another. Only Text and Value differ,
            // and those repeat every five entries.
            List<PhraseItemViewModel> anserChoice1 = new List<PhraseItemViewModel>();
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "A", Value = "A", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "B", Value = "B", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "C", Value = "C", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "D", Value = "D", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "E", Value = "E", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "A", Value = "A", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "B", Value = "B", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "C", Value = "C", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "D", Value = "D", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "E", Value = "E", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "A", Value = "A", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "B", Value = "B", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "C", Value = "C", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "D", Value = "D", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "E", Value = "E", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "A", Value = "A", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "B", Value = "B", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "C", Value = "C", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "D", Value = "D", ItemGroup = "1" });
            anserChoice1.Add(new PhraseItemViewModel { Id = 1, Text = "E", Value = "E", ItemGroup = "1" });

            List<PhraseItemViewModel> anserChoice2 = new List<PhraseItemViewModel>();
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "F", Value = "F", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "G", Value = "G", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "H", Value = "H", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "I", Value = "I", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "J", Value = "J", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "F", Value = "F", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "G", Value = "G", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "H", Value = "H", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "I", Value = "I", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "J", Value = "J", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "F", Value = "F", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "G", Value = "G", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "H", Value = "H", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "I", Value = "I", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "J", Value = "J", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "F", Value = "F", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "G", Value = "G", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "H", Value = "H", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "I", Value = "I", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "J", Value = "J", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "J", Value = "J", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "F", Value = "F", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "G", Value = "G", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "H", Value = "H", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "I", Value = "I", ItemGroup = "2" });
            anserChoice2.Add(new PhraseItemViewModel { Id = 2, Text = "J", Value = "J", ItemGroup = "2" });

            // Twenty-two choices, all with Id 3 and ItemGroup "3". K to O appear three times, then
            // N and O, then K to O again, so N and O occur five times each and K, L and M four
            // times each.
            List<PhraseItemViewModel> anserChoice3 = new List<PhraseItemViewModel>();
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "K", Value = "K", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "L", Value = "L", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "M", Value = "M", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "N", Value = "N", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "O", Value = "O", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "K", Value = "K", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "L", Value = "L", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "M", Value = "M", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "N", Value = "N", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "O", Value = "O", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "K", Value = "K", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "L", Value = "L", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "M", Value = "M", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "N", Value = "N", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "O", Value = "O", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "N", Value = "N", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "O", Value = "O", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "K", Value = "K", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "L", Value = "L", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "M", Value = "M", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "N", Value = "N", ItemGroup = "3" });
            anserChoice3.Add(new PhraseItemViewModel { Id = 3, Text = "O", Value = "O", ItemGroup = "3" });
            // These are the only three questions that receive a choice list; types 1 to 6 and 10
            // leave AnserChoices unset. Each list is passed by reference, so editing anserChoice1
            // later would change what this question holds.
            questions.Add(new ChecklistQuestionAnswerViewModel { QuestionText = "Multi Checkbox", ChecklistAnswerTypeID = 7, AnserChoices = anserChoice1 });
            questions.Add(new ChecklistQuestionAnswerViewModel { QuestionText = "Radio Buttons", ChecklistAnswerTypeID = 8, AnserChoices = anserChoice2 });
            questions.Add(new ChecklistQuestionAnswerViewModel { QuestionText = "Picker", ChecklistAnswerTypeID = 9, AnserChoices = anserChoice3, AllowPhotos = true });
            // Two questions share ChecklistAnswerTypeID 10 and differ only in QuestionText, so
            // code that looks up a question by type ID alone would find more than one.
            questions.Add(new ChecklistQuestionAnswerViewModel { QuestionText = "Signature", ChecklistAnswerTypeID = 10, AllowPhotos = false });
            questions.Add(new ChecklistQuestionAnswerViewModel { QuestionText = "Signature 1" , ChecklistAnswerTypeID = 10, AllowPhotos = false });
            // MvvmHelpers ReplaceRange clears the collection and adds all fourteen items, raising
            // a single reset notification instead of one per added item.
            QuestionAnswers.ReplaceRange(questions);
        }


    }
}
