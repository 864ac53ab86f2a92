/*
 * Each name is a constant made with nameof of its own identifier, so the string raised in
 * PropertyChanged always equals the property name that XAML binds to. The class is partial, so
 * more regions can be added in other files.
 */
namespace DorraNor.ViewModels
{
    /// <summary>
    /// Names of the bindable properties that the view models raise PropertyChanged for.
    /// </summary>
    public static partial class BindablePropertyChange
    {
        #region Shift list, linked shifts and past shifts
        /// <summary>
        /// These names are shared by the shift list, linked-shift and past-shift view models, so
        /// one property name means the same thing in each of them.
        /// </summary>
        public const string Shifts = nameof(Shifts);
        public const string NoShiftMessage = nameof(NoShiftMessage);
        public const string RefreshShiftsCommand = nameof(RefreshShiftsCommand);
        public const string ToggleShiftExpandedCommand = nameof(ToggleShiftExpandedCommand);
        public const string Confirmed = nameof(Confirmed);
        public const string Declined = nameof(Declined);
        public const string Acknowledged = nameof(Acknowledged);
        public const string NewShift = nameof(NewShift);
        public const string IsExpanded = nameof(IsExpanded);
        public const string LinkedShifts = nameof(LinkedShifts);
        public const string RefreshLinkedShiftsCommand = nameof(RefreshLinkedShiftsCommand);
        public const string ShiftEmployeeId = nameof(ShiftEmployeeId);
        public const string ShiftDate = nameof(ShiftDate);
        public const string Client = nameof(Client);
        public const string MeetAtSiteText = nameof(MeetAtSiteText);
        public const string MeetingDateText = nameof(MeetingDateText);
        public const string Location = nameof(Location);
        public const string PrimaryShift = nameof(PrimaryShift);
        public const string LinkedShift = nameof(LinkedShift);
        public const string ShiftTeamLeaders = nameof(ShiftTeamLeaders);
        public const string ShiftTeamSize = nameof(ShiftTeamSize);
        public const string PastShifts = nameof(PastShifts);
        public const string NextShiftDateCommand = nameof(NextShiftDateCommand);
        public const string PreviousShiftDateCommand = nameof(PreviousShiftDateCommand);
        #endregion

        #region Job documents
        /// <summary>
        /// These names are for the job document rows and the command that downloads a document.
        /// </summary>
        public const string FileName = nameof(FileName);
        public const string DocumentUrl = nameof(DocumentUrl);
        public const string DownloadJobDocumentCommand = nameof(DownloadJobDocumentCommand);
        #endregion
    }
}
