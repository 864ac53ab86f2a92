/*
 * Assembles the full detail view of one shift: the core ShiftModel, its employees, vehicles, arrow
 * boards, job documents and checklist data, plus docket, permit and role flags. Two small
 * companion types are declared alongside it in the same namespace: a minimal arrow board row and a
 * job document row.
 */
using System;
using System.Collections.Generic;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;

namespace RennoNia.Models.Shift
{
    public class ShiftDetailsModel
    {
        public int? ShiftDocketId { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so when unset it holds DateTime.MinValue, unlike the nullable
        /// ShiftDocketId above.
        /// </summary>
        public DateTime SiteStartDateTime { get; set; }
        public ShiftModel ShiftModel { get; set; }
        public List<ShiftEmployeeModel> ShiftEmployees { get; set; }
        public List<ShiftVehicleModel> ShiftVehicles { get; set; }
        /// <summary>
        /// Resolves to the ShiftArrowBoardModel declared below in this namespace, not the
        /// Operations class of the same name, because that namespace is not imported here.
        /// </summary>
        public List<ShiftArrowBoardModel> ShiftArrowBoards { get; set; }
        public List<JobDocumentModel> JobDocuments { get; set; }
        public List<ChecklistItemModel> CheckListItems { get; set; }
        [Obsolete("This property is depricated in favour of ChecklistTemplateItems. This is here to support old version of Mobile Apps (Android:1.4.18, iOS:1.4.19). Remove this property when old versions of the app are retired.")]
        public List<int> RequiredChecklistTemplateIds { get; set; }
        [Obsolete("This property is depricated in favour of ChecklistTemplateItems. This is here to support old version of Mobile Apps (Android:1.4.18, iOS:1.4.19). Remove this property when old versions of the app are retired.")]
        public List<PhraseItemModel> ChecklistTemplates { get; set; }
        /// <summary>
        /// All three checklist template properties are independent lists, so a producer filling
        /// only ChecklistTemplateItems leaves the obsolete two null, and reading those raises a
        /// compile-time obsolete warning.
        /// </summary>
        public List<ChecklistTemplateItem> ChecklistTemplateItems { get; set; }
        public bool HasApprovedDocket { get; set; }
        public bool DocketPerEmployee { get; set; }
        public bool CanCreateDocket { get; set; }
        public bool CreateOwnDocket { get; set; }
        public bool PreventDocketBeforeShiftStart { get; set; }
        public bool EnableShiftPermit { get; set; }
        public string ShiftPermitName { get; set; }
        public bool DocketCreatedByMe { get; set; }
        public string DocketCreatedByEmployeeName { get; set; }
        public bool SupervisorShiftEmployee { get; set; }
        public bool TeamLeaderShiftEmployee { get; set; }
        public bool ShowSiteContactDetails { get; set; }
        public bool LinkedShift { get; set; }
        public bool ShiftWithTeamDocketEmployees { get; set; }
        public bool RestrictDocketEditToCreatedBy { get; set; }
        public bool DocketCreatedByLinkedSupervisor { get; set; }
    }

    /// <summary>
    /// Minimal arrow board row with a non-null id and a display name, unlike the Operations class
    /// of this name, whose ShiftArrowBoardId is nullable.
    /// </summary>
    public class ShiftArrowBoardModel
    {
        public int ShiftArrowBoardId { get; set; }
        public string ArrowBoard { get; set; }
    }

    /// <summary>
    /// The JobDocument reference sits alongside separate JobDocumentId and JobId integers; they are
    /// independent properties, and UploadDateTime may be null.
    /// </summary>
    public class JobDocumentModel 
    {
        public LinkedItem JobDocument { get; set; }
        public int JobDocumentId { get; set; }
        public int JobId { get; set; }
        public string FileName { get; set; }
        public string DocumentUrl { get; set; }
        public DateTime? UploadDateTime { get; set; }
    }
}
