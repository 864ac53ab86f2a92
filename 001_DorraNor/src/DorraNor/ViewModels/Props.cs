/*
 * Holds property-name strings for PropertyChanged as constants, each made with nameof on itself so
 * its value equals its identifier, e.g. SearchText is "SearchText".
 */
namespace DorraNor.ViewModels
{
    /// <summary>
    /// Names of the view model properties that raise PropertyChanged through Props.
    /// </summary>
    public static class Props
    {
        /// <summary>
        /// A raised name must match the bound property's name exactly, so a constant and the
        /// property it names have to be renamed together.
        /// </summary>
        public const string EmployeeUnavailableItem = nameof(EmployeeUnavailableItem);
        public const string UnavailableReason = nameof(UnavailableReason);
        public const string UnavailableShiftType = nameof(UnavailableShiftType);
        public const string StartDate = nameof(StartDate);
        public const string StartShiftType = nameof(StartShiftType);
        public const string FinishDate = nameof(FinishDate);
        public const string FinishShiftType = nameof(FinishShiftType);
        public const string Comments = nameof(Comments);
        public const string EnableShiftType = nameof(EnableShiftType);
        public const string UnavailableReasons = nameof(UnavailableReasons);
        public const string ShiftTypes = nameof(ShiftTypes);
        public const string UnavailableShiftTypes = nameof(UnavailableShiftTypes);
        public const string SearchText = nameof(SearchText);
        public const string Documents = nameof(Documents);
        /// <summary>
        /// Command properties are named here too, so replacing a command after binding can be
        /// announced like any other value.
        /// </summary>
        public const string ViewDocumentCommand = nameof(ViewDocumentCommand);
        public const string OpenDocumentInAppCommand = nameof(OpenDocumentInAppCommand);
    }
}
