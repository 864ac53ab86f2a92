namespace DorraNor.ViewModels.Checklist
{
    /// <summary>
    /// Names of the properties that the checklist view models raise PropertyChanged for.
    /// </summary>
    public static partial class ItemSetterName
    {
        #region Checklist list row
        public const string ChecklistId = nameof(ChecklistId);
        public const string ChecklistTemplateTitle = nameof(ChecklistTemplateTitle);
        public const string StartDateTime = nameof(StartDateTime);
        public const string StartTime = nameof(StartTime);
        public const string ChecklistReportFileName = nameof(ChecklistReportFileName);
        public const string ChecklistReportURL = nameof(ChecklistReportURL);
        public const string CreatedByEmployeeName = nameof(CreatedByEmployeeName);
        public const string CreatedByMe = nameof(CreatedByMe);
        public const string Submitted = nameof(Submitted);
        public const string CanEdit = nameof(CanEdit);
        public const string CanDelete = nameof(CanDelete);
        public const string CanDownloadChecklistReport = nameof(CanDownloadChecklistReport);
        public const string CanLoadMissingChecklistReport = nameof(CanLoadMissingChecklistReport);
        #endregion
    }
}
