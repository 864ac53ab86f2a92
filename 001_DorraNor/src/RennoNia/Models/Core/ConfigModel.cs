/*
 * Carries a flat set of configuration values as one object: mostly on/off flags, plus counts,
 * limits, ids and text. No member has an initialiser, so any value left unset reads as false, 0 or
 * null, and code that reads a flag nobody set gets the off state.
 */
namespace RennoNia.Models.Core
{
    public class ConfigModel
    {
        /// <summary>
        /// DefaultDepotId is a byte?, so null means no default and any id must fit 0 to 255; the
        /// depot ids in the employee models are int?, which take a byte implicitly, while the
        /// reverse needs a cast that wraps above 255.
        /// </summary>
        public byte? DefaultDepotId { get; set; }
        public bool PreventDocketBeforeShiftStart { get; set; }
        public bool BreakStartRequired { get; set; }
        public bool BreakStartCopyDown { get; set; }
        public bool BreakMinsCopyDown { get; set; }
        public bool AppEditHireEmployeeName { get; set; }
        public bool EmployeeLastNameFirstName { get; set; }
        public bool ShowTCsOnHomePage { get; set; }
        public bool ShowCrewCode { get; set; }
        public bool ShowWorkType { get; set; }
        public bool MandatorySiteContact { get; set; }
        public bool MandatoryClientContact { get; set; }
        public bool MandatoryJobOrShiftPO { get; set; }
        public bool MandatoryPO { get; set; }
        public bool MandatoryShiftFinishTime { get; set; }
        public bool ShowOldAfterCareOnShift { get; set; }
        /// <summary>
        /// ShiftCancelNoticeMinsPay, AppDriverShowMins and OverWorkWarningHoursPerWeek are shorts,
        /// so each holds at most 32,767; the 168 hours of a week fit easily.
        /// </summary>
        public short ShiftCancelNoticeMinsPay { get; set; }
        public int? FirstAidTicketId { get; set; }
        public bool PPEModuleEnabled { get; set; }
        public bool SendJobPackToAll { get; set; }
        public string RoofMountedArrowBoardText { get; set; }
        public string CreateSMSStoredProcedure { get; set; }
        public string CreateClientSMSStoredProcedure { get; set; }
        public bool UnConfirmOnUpdate { get; set; }
        /// <summary>
        /// FatigueManagementDays is a byte here but int? on EmployeeLookupItem and
        /// EmployeeItemModel, so copying from those needs a null check and a cast.
        /// </summary>
        public byte FatigueManagementDays { get; set; }
        public bool ShowClientDepot { get; set; }
        public bool DocketEmailToJobContact { get; set; }
        public bool MandatoryTMPCreatedBy { get; set; }
        public bool ShowPlansAndPermits { get; set; }
        public bool ShowTravel { get; set; }
        public string ShiftListSort { get; set; }
        public string PermitName { get; set; }
        public bool ShowRemoveOnCancelMessages { get; set; }
        /// <summary>
        /// NonShiftChecklistVisibleDays, DriverAgeWarningYear and AppDocketMinuteStep are bytes
        /// too, each capped at 255.
        /// </summary>
        public byte NonShiftChecklistVisibleDays { get; set; }
        public short? DeclineUnavailableReasonId { get; set; }
        public bool DocketStartNotEarlierThanSchedule { get; set; }
        public bool ShowAppDocketNumberEntry { get; set; }
        public bool ShowAppLeaveRequest { get; set; }
        public bool ShiftDocketRating { get; set; }
        public string ShiftDocketRatingQuestion { get; set; }
        public string ShiftDocketRatingAdditionalText { get; set; }
        /// <summary>
        /// ShiftDocketMaxRating is one of the few nullable numbers here, so it can be absent even
        /// when ShiftDocketRating is true.
        /// </summary>
        public byte? ShiftDocketMaxRating { get; set; }
        public bool DocketApprovalNameRequired { get; set; }
        public bool DocketSupervisorNotAvailableReasonCode { get; set; }
        public bool DocketSupervisorVerbalApproval { get; set; }
        public bool AllowChecklistCameraRoll { get; set; }
        public bool AppDriverAlwaysShow { get; set; }
        public bool AppDriverAlwaysShowToTL { get; set; }
        public short AppDriverShowMins { get; set; }
        public string AppFutureShiftsHeading { get; set; }
        public string AppFutureShiftsDetails { get; set; }
        public bool AppDocketStartDateLocked { get; set; }
        public bool AppShowScheduledStart { get; set; }
        public bool AllowConfirmedShiftEmployeeDelete { get; set; }
        public bool ShowCreateOwnDocket { get; set; }
        public bool ShowRoofMountedArrowBoardUsed { get; set; }
        public bool ShowCreateTeamDocket { get; set; }
        public byte DriverAgeWarningYear { get; set; }
        /// <summary>
        /// LicenceAutomaticTicketID is a non-null short, unlike the int? FirstAidTicketId, so it
        /// cannot be null and reads as 0 when unset.
        /// </summary>
        public short LicenceAutomaticTicketID { get; set; }
        public bool ShowSiteContactDetails { get; set; }
        public bool RestrictDocketEditToCreatedBy { get; set; }
        public bool OverWorkWarning { get; set; }
        public short OverWorkWarningHoursPerWeek { get; set; }
        public bool DefaultHireRoofMountedArrowBoard { get; set; }
        public bool AppAllowWorkTypeEdit { get; set; }
        public byte AppDocketMinuteStep { get; set; }
        public bool AppAlwaysShowShiftEmployeePhoneNumber { get; set; }
        public bool AppDocumentWallet { get; set; }
        public bool AppPastShifts { get; set; }
        public bool AppWorkTimeHistory { get; set; }
    }
}
