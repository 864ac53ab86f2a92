namespace DorraNor.ViewModels.Checklist
{
    /// <summary>
    /// The names of the bindable properties of ChecklistItemViewModel that its setters raise.
    /// </summary>
    public static class ItemSetterName
    {
        public const string ChecklistId = nameof(ChecklistItemViewModel.ChecklistId);
        public const string ChecklistTemplateTitle = nameof(ChecklistItemViewModel.ChecklistTemplateTitle);
        public const string StartDateTime = nameof(ChecklistItemViewModel.StartDateTime);
        public const string StartTime = nameof(ChecklistItemViewModel.StartTime);
        public const string ChecklistReportFileName = nameof(ChecklistItemViewModel.ChecklistReportFileName);
        public const string ChecklistReportURL = nameof(ChecklistItemViewModel.ChecklistReportURL);
        public const string CreatedByEmployeeName = nameof(ChecklistItemViewModel.CreatedByEmployeeName);
        public const string CreatedByMe = nameof(ChecklistItemViewModel.CreatedByMe);
        public const string Submitted = nameof(ChecklistItemViewModel.Submitted);
        public const string CanEdit = nameof(ChecklistItemViewModel.CanEdit);
        public const string CanDelete = nameof(ChecklistItemViewModel.CanDelete);
        public const string CanDownloadChecklistReport = nameof(ChecklistItemViewModel.CanDownloadChecklistReport);
        public const string CanLoadMissingChecklistReport = nameof(ChecklistItemViewModel.CanLoadMissingChecklistReport);
    }
}
