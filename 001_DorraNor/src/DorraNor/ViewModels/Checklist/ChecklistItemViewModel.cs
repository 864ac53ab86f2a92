/*
 * Holds the display values for one checklist entry and works out from its data what the current
 * user may do with it. Each notifying property raises a change notification only when its value
 * actually changes. Update copies a ChecklistItemModel into the properties, builds a time-only
 * string from the start date, and sets the submitted state and the edit, delete, download and
 * load-missing-report flags. The Update arguments supervisorTeamLeaderEdit and readOnly are
 * combined with the model's own fields to decide those flags.
 */
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;
using RennoNia.Models.Extensions;

namespace DorraNor.ViewModels.Checklist
{
    public class ChecklistItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Plain auto-property, so replacing the linked checklist raises no change notification.
        /// </summary>
        public LinkedItem Checklist { get; set; }

        int? checklistId;
        public int? ChecklistId
        {
            get => checklistId;
            set
            {
                // Comparing before assigning stops a change notification when the same value is
                // set again, for example when Update is called repeatedly with an unchanged model.
                if (Equals(checklistId, value))
                    return;
                checklistId = value;
                RaisePropertyChanged(ItemSetterName.ChecklistId);
            }
        }

        /// <summary>
        /// Like Checklist and CreatedByEmployeeId, this has no backing field and no notification,
        /// so bindings to it will not refresh when Update changes it.
        /// </summary>
        public int ChecklistTemplateId { get; set; }

        string checklistTemplateTitle;
        public string ChecklistTemplateTitle
        {
            get => checklistTemplateTitle;
            set
            {
                if (Equals(checklistTemplateTitle, value))
                    return;
                checklistTemplateTitle = value;
                RaisePropertyChanged(ItemSetterName.ChecklistTemplateTitle);
            }
        }

        string startDateTime;
        public string StartDateTime
        {
            get => startDateTime;
            set
            {
                if (Equals(startDateTime, value))
                    return;
                startDateTime = value;
                RaisePropertyChanged(ItemSetterName.StartDateTime);
            }
        }

        /// <summary>
        /// Filled by Update from the same source value as StartDateTime, showing only the time
        /// part.
        /// </summary>
        string startTime;
        public string StartTime
        {
            get => startTime;
            set
            {
                if (Equals(startTime, value))
                    return;
                startTime = value;
                RaisePropertyChanged(ItemSetterName.StartTime);
            }
        }

        string checklistReportFileName; 
        public string ChecklistReportFileName
        {
            get => checklistReportFileName;
            set
            {
                if (Equals(checklistReportFileName, value))
                    return;
                checklistReportFileName = value;
                RaisePropertyChanged(ItemSetterName.ChecklistReportFileName);
            }
        }

        string checklistReportURL; 
        public string ChecklistReportURL
        {
            get => checklistReportURL;
            set
            {
                if (Equals(checklistReportURL, value))
                    return;
                checklistReportURL = value;
                RaisePropertyChanged(ItemSetterName.ChecklistReportURL);
            }
        }

        public int? CreatedByEmployeeId { get; set; }


        string createdByEmployeeName;
        public string CreatedByEmployeeName
        {
            get => createdByEmployeeName;
            set
            {
                if (Equals(createdByEmployeeName, value))
                    return;
                createdByEmployeeName = value;
                RaisePropertyChanged(ItemSetterName.CreatedByEmployeeName);
            }
        }

        bool createdByMe;
        public bool CreatedByMe
        {
            get => createdByMe;
            set
            {
                if (createdByMe == value)
                    return;
                createdByMe = value;
                RaisePropertyChanged(ItemSetterName.CreatedByMe);
            }
        }

        bool submitted;
        public bool Submitted
        {
            get => submitted;
            set
            {
                if (submitted == value)
                    return;
                submitted = value;
                RaisePropertyChanged(ItemSetterName.Submitted);
            }
        }

        bool canEdit;
        public bool CanEdit
        {
            get => canEdit;
            set
            {
                if (canEdit == value)
                    return;
                canEdit = value;
                RaisePropertyChanged(ItemSetterName.CanEdit);
            }
        }

        bool canDelete;
        public bool CanDelete
        {
            get => canDelete;
            set
            {
                if (canDelete == value)
                    return;
                canDelete = value;
                RaisePropertyChanged(ItemSetterName.CanDelete);
            }
        }

        bool canDownloadChecklistReport;
        public bool CanDownloadChecklistReport
        {
            get => canDownloadChecklistReport;
            set
            {
                if (canDownloadChecklistReport == value)
                    return;
                canDownloadChecklistReport = value;
                RaisePropertyChanged(ItemSetterName.CanDownloadChecklistReport);
            }
        }

        bool canLoadMissingChecklistReport;
        public bool CanLoadMissingChecklistReport
        {
            get => canLoadMissingChecklistReport;
            set
            {
                if (canLoadMissingChecklistReport == value)
                    return;
                canLoadMissingChecklistReport = value;
                RaisePropertyChanged(ItemSetterName.CanLoadMissingChecklistReport);
            }
        }

        public ChecklistItemViewModel()
        {
            Initialize();
        }

        /// <summary>
        /// Every assignment goes through the property setters, so only values that differ from the
        /// current state notify the UI. readOnly turns off editing and deletion whatever else is
        /// true. supervisorTeamLeaderEdit is one of three ways to get access, and the only one that
        /// permits deletion.
        /// </summary>
        public void Update(ChecklistItemModel model, bool supervisorTeamLeaderEdit, bool readOnly)
        {
            Checklist = model.Checklist;
            ChecklistId = model.ChecklistId;
            ChecklistTemplateId = model.ChecklistTemplateId;
            ChecklistTemplateTitle = model.ChecklistTemplateTitle;
            StartDateTime = model.StartDateTime;
            // Parses StartDateTime with the default date-time format, then formats the result with
            // the default time format, so StartTime holds only the time of day.
            StartTime = RennoNia.Models.Extensions.StringExtensions.ToDateTime(model.StartDateTime, Constants.DefaultDateTimeFormat)
                        .ToDateString(Constants.DefaultTimeFormat);
            ChecklistReportFileName = model.ChecklistReportFileName;
            ChecklistReportURL = model.ChecklistReportURL;
            CreatedByEmployeeId = model.CreatedByEmployeeId;
            CreatedByEmployeeName = model.CreatedByEmployeeName;
            CreatedByMe = model.CreatedByMe;
            // An item counts as submitted once it has any finish date. A null or empty
            // FinishDateTime means it is still open.
            var submitted = !string.IsNullOrEmpty(model.FinishDateTime);
            Submitted = submitted;
            // Example: readOnly false, not submitted, not the creator, no supervisor rights, but
            // HasTCEditableSections true gives CanEdit true. Setting readOnly to true or
            // submitting the item makes it false.
            CanEdit = !readOnly && !submitted &&
                    (model.CreatedByMe || supervisorTeamLeaderEdit || model.HasTCEditableSections);
            // Unlike CanEdit, being the creator or having editable sections is not enough;
            // deletion needs supervisorTeamLeaderEdit.
            CanDelete = !readOnly && !submitted && supervisorTeamLeaderEdit;
            // Requires the same access condition as CanEdit but applies only after submission.
            // When that condition holds on a submitted item, this flag and
            // CanLoadMissingChecklistReport are opposites, decided by whether ChecklistReportURL
            // is empty. On an open item both are false.
            CanDownloadChecklistReport = submitted && !string.IsNullOrEmpty(model.ChecklistReportURL) &&
                                         (model.CreatedByMe || supervisorTeamLeaderEdit || model.HasTCEditableSections);
            CanLoadMissingChecklistReport = submitted && string.IsNullOrEmpty(model.ChecklistReportURL) &&
                                         (model.CreatedByMe || supervisorTeamLeaderEdit || model.HasTCEditableSections);
        }

        /// <summary>
        /// Empty body, so the constructor currently has no setup effect.
        /// </summary>
        void Initialize()
        {
        }
    }
}
