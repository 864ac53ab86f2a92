/*
 * Gathers a shift docket's header text, approval state and per-docket settings flags. It also
 * holds the employee, vehicle, arrow board and aftercare rows, plus work type and equipment
 * options. Approval is carried twice, as the Approved flag and as ApprovedBy with ApprovedDate,
 * and nothing here keeps the two consistent. The missing-checklist lists sit beside
 * HasIncompleteChecklists as separate values.
 */
using System;
using System.Collections.Generic;
namespace RennoNia.Models.Shift.Docket
{
    public class ShiftDocketModel
    {
        /// <summary>
        /// Non-nullable, unlike ShiftDocketRequest.ShiftDocketId, so an unset value reads 0.
        /// </summary>
        public int ShiftDocketId { get; set; }

        public string ShiftDate { get; set; }
        public string DefaultStartDate { get; set; }
        public string ShiftType { get; set; }
        public string CompanyName { get; set; }
        public string Location { get; set; }
        public string SiteForeman { get; set; }
        public string DocketNumber { get; set; }
        public string PurchaseOrderNumber { get; set; }
        public string Comment { get; set; }
        public string ApprovedBy { get; set; }
        /// <summary>
        /// ApprovedDate is a DateTime?, while ShiftDate and DefaultStartDate are strings.
        /// </summary>
        public DateTime? ApprovedDate { get; set; }
        public string ContactEmail { get; set; }
        public string SupervisorEmail { get; set; }
        public string ShiftPermitName { get; set; }
        public bool ShiftPermitDeactivationPending { get; set; }
        public bool Approved { get; set; }
        public bool SupervisorNotAvailable { get; set; }
        public byte? Rating { get; set; }
        public string RatingComments { get; set; }
        public byte[] RowVersion { get; set; }

        public bool BreakStartRequired { get; set; }
        public bool BreakStartCopyDown { get; set; }
        public bool BreakMinsCopyDown { get; set; }
        public bool HasIncompleteChecklists { get; set; }
        public bool DocketStartNotEarlierThanSchedule { get; set; }
        public bool ShowAppDocketNumberEntry { get; set; }

        public bool ShiftDocketRating { get; set; }
        public string ShiftDocketRatingQuestion { get; set; }
        public string ShiftDocketRatingAdditionalText { get; set; }
        /// <summary>
        /// A byte, matching the byte? Rating above, so ratings and this maximum both fit 0–255.
        /// </summary>
        public byte ShiftDocketMaxRating { get; set; }
        public bool DocketApprovalNameRequired { get; set; }
        public bool DocketSupervisorNotAvailableReasonCode { get; set; }
        public bool DocketSupervisorVerbalApproval { get; set; }

        public bool AppDocketStartDateLocked { get; set; }
        public bool AppShowScheduledStart { get; set; }
        public bool AppAllowWorkTypeEdit { get; set; }
        /// <summary>
        /// A non-nullable byte, so it reads 0 when unset and a value of 0 is possible.
        /// </summary>
        public byte AppDocketMinuteStep { get; set; }

        /// <summary>
        /// Missing checklists arrive as plain names, and missing driver checklists as
        /// DriverChecklistItem rows. Both are null until assigned.
        /// </summary>
        public List<string> MissingRequiredChecklists { get; set; }
        public List<DriverChecklistItem> MissingRequiredDriverChecklists { get; set; }

        public List<ShiftDocketEmployeeModel> Employees { get; set; }
        public List<ShiftDocketVehicleModel> Vehicles { get; set; }
        public List<ShiftDocketArrowBoardModel> Boards { get; set; }
        public List<ShiftDocketAfterCareModel> AfterCares { get; set; }

        //Phrases
        public List<PhraseItemModel> WorkTypes { get; set; }
        public List<PhraseItemModel> Equipments { get; set; }
    }
}
