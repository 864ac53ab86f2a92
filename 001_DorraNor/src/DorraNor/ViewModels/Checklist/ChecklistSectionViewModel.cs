using System;
using System.Collections.Generic;
using System.Linq;
using RennoNia.Models.Checklist;
using RennoNia.Models.Enums;
using RennoNia.Models.Extensions;

namespace DorraNor.ViewModels.Checklist
{
    /// <summary>
    /// One section of the checklist being answered (a repeatable section has one per copy): its
    /// answers, whether it shows (by another question's answer) and whether the current employee
    /// may edit it.
    /// </summary>
    public class ChecklistSectionViewModel : ViewModelBase
    {
        public readonly ChecklistEntryViewModel checklistEntryViewModel;

        public ChecklistSectionViewModel(ChecklistEntryViewModel checklistEntryViewModel)
        {
            this.checklistEntryViewModel = checklistEntryViewModel;

            Answers = new List<ChecklistAnswerViewModel>();
            IsValid = true;
        }

        public int? ChecklistSectionId { get; set; }
        public int ChecklistId { get; set; }
        public int ChecklistTemplateSectionId { get; set; }
        public short? SectionNumber { get; set; }
        public string SectionText { get; set; }
        public bool AllowMultiple { get; set; }
        public int? VisibleQuestionId { get; set; }
        public string VisibleAnswerValue { get; set; }
        public bool EditableByTC { get; set; }
        public bool AllowMultiplePerTC { get; set; }
        public int? CreatedByEmployeeID { get; set; }
        public bool CanEdit { get; set; }
        public List<ChecklistAnswerViewModel> Answers { get; set; }

        private short? multiNumber;
        public short? MultiNumber
        {
            get => multiNumber;
            set
            {
                if (Nullable.Equals(multiNumber, value)) return;

                multiNumber = value;

                OnPropertyChanged();
                OnPropertyChanged(nameof(SectionTitle));
            }
        }

        /// <summary>
        /// The copies of a repeatable section are told apart by their number, e.g. "Vehicle (2)".
        /// </summary>
        public string SectionTitle => MultiNumber.HasValue ? $"{SectionText} ({MultiNumber})" : SectionText;

        private bool selected;
        public bool Selected
        {
            get => selected;
            set
            {
                if (selected == value) return;

                selected = value;

                OnPropertyChanged();
            }
        }

        private bool isVisible;
        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (isVisible == value) return;

                isVisible = value;

                OnPropertyChanged();
            }
        }

        private bool isValid;
        public bool IsValid
        {
            get => isValid;
            set
            {
                if (isValid == value) return;

                isValid = value;

                OnPropertyChanged();
            }
        }

        public void Update(ChecklistSectionModel model)
        {
            ChecklistSectionId = model.ChecklistSectionId;
            ChecklistId = model.ChecklistId;
            ChecklistTemplateSectionId = model.ChecklistTemplateSectionId;
            SectionNumber = model.SectionNumber;
            SectionText = model.SectionText;
            AllowMultiple = model.AllowMultiple;
            MultiNumber = model.MultiNumber;
            VisibleQuestionId = model.VisibleQuestionId;
            VisibleAnswerValue = model.VisibleAnswerValue;
            EditableByTC = model.EditableByTC;
            AllowMultiplePerTC = model.AllowMultiplePerTC;
            CreatedByEmployeeID = model.CreatedByEmployeeID;

            // The checklist's owner (its creator, or a supervisor or team leader editing) edits
            // every section; anyone else only the sections for TCs that are new or their own.
            var entry = checklistEntryViewModel;
            var owner = entry.SupervisorTeamLeaderEdit || entry.CreatedByEmployeeID == entry.CurrentEmployeeId;
            CanEdit = owner || EditableByTC && (!ChecklistSectionId.HasValue || CreatedByEmployeeID == entry.CurrentEmployeeId);

            // Shown until SetVisibility finds the controlling answer, so the answers get their
            // rules below.
            IsVisible = true;

            var answers = new List<ChecklistAnswerViewModel>();

            foreach (var answerModel in model.Answers ?? new List<ChecklistAnswerModel>())
            {
                var answer = new ChecklistAnswerViewModel(this);
                answer.Update(answerModel);
                answers.Add(answer);
            }

            Answers = answers;

            // An answer's visibility reads the other answers, so it is set once all are in.
            foreach (var answer in Answers)
            {
                answer.SetVisibility();
            }
        }

        public ChecklistSectionModel GetData()
        {
            return new ChecklistSectionModel
            {
                ChecklistSectionId = ChecklistSectionId,
                ChecklistId = ChecklistId,
                ChecklistTemplateSectionId = ChecklistTemplateSectionId,
                SectionNumber = SectionNumber,
                SectionText = SectionText,
                AllowMultiple = AllowMultiple,
                MultiNumber = MultiNumber,
                VisibleQuestionId = VisibleQuestionId,
                VisibleAnswerValue = VisibleAnswerValue,
                EditableByTC = EditableByTC,
                AllowMultiplePerTC = AllowMultiplePerTC,
                CreatedByEmployeeID = CreatedByEmployeeID,
                Answers = Answers.Select(a => a.GetData()).ToList()
            };
        }

        /// <summary>
        /// A new, unsaved copy of this section for the current employee: the questions without
        /// answers, photos or drawings, each starting from its default value (a date or time
        /// question without one from the checklist's start).
        /// </summary>
        public ChecklistSectionModel GetNewChecklistSectionModel(DateTime? startDateTime)
        {
            var model = GetData();
            model.ChecklistSectionId = null;
            model.CreatedByEmployeeID = checklistEntryViewModel.CurrentEmployeeId;

            foreach (var answer in model.Answers)
            {
                answer.ChecklistAnswerId = null;
                answer.ChecklistSectionId = null;
                answer.ChecklistMultiChoiceAnswerId = null;
                answer.AnswerBinary = null;
                answer.SignaturePoints = null;
                answer.DrawingStorageUrl = null;
                answer.Photos = new List<ChecklistAnswerPhotoModel>();
                answer.AnswerChoices.ForEach(c => c.Selected = false);
                answer.Answer = answer.DefaultValue;

                if (string.IsNullOrEmpty(answer.DefaultValue) && startDateTime.HasValue)
                {
                    switch (((int)answer.ChecklistAnswerTypeId.Value).ToEnumValue<DataTypes>())
                    {
                        case DataTypes.Date:
                            answer.Answer = startDateTime.Value.Date.ToDateString();
                            break;

                        case DataTypes.Time:
                            answer.Answer = ((TimeSpan?)startDateTime.Value.TimeOfDay).ToTimeString(RennoNia.Models.Constants.TimeSpanFormatHHmm);
                            break;
                    }
                }
            }

            return model;
        }

        /// <summary>
        /// Shows the section only while the question it depends on (in any section) has the
        /// answer it waits for; the answers' rules follow, so a hidden section blocks no submit.
        /// </summary>
        public void SetVisibility()
        {
            var visible = true;

            if (VisibleQuestionId.HasValue)
            {
                var answer = checklistEntryViewModel.CheckListSections.Where(s => s != this)
                                                    .SelectMany(s => s.Answers)
                                                    .FirstOrDefault(a => a.ChecklistQuestionId == VisibleQuestionId);

                if (answer != null)
                {
                    visible = answer.GetAnswerValueAsString() == VisibleAnswerValue;
                }
            }

            if (visible != IsVisible)
            {
                IsVisible = visible;

                foreach (var answer in Answers)
                {
                    answer.SetValidationRules();
                }
            }
        }

        /// <summary>
        /// Every answer is checked, so each shows its own error; a hidden section passes.
        /// </summary>
        public override bool Validate()
        {
            var valid = true;

            if (IsVisible)
            {
                foreach (var answer in Answers)
                {
                    valid = answer.Validate() && valid;
                }
            }

            IsValid = valid;

            return valid;
        }

        public void SetBusy(bool busy)
        {
            checklistEntryViewModel.SetBusy(busy);
        }
    }
}
