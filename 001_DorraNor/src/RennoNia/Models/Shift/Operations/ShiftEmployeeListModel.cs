/*
 * Bundles a shift's employee rows with lookup lists for work types, hours, minutes, shift types,
 * PPEs and hire companies, the shift's own type, date and depot, and a set of feature and access
 * flags. None of the lists are initialised, so each is null until filled.
 */
using System;
using System.Collections.Generic;
using RennoNia.Models.Client;
using RennoNia.Models.PPE;
using RennoNia.Models.WorkType;

namespace RennoNia.Models.Shift.Operations
{
    public class ShiftEmployeeListModel
    {
        public List<ShiftEmployeeModel> ShiftEmployees { get; set; }
        /// <summary>
        /// WorkTypeItems holds full WorkTypeItem objects while WorkTypes holds phrase items, so the
        /// two lists are independent.
        /// </summary>
        public List<WorkTypeItem> WorkTypeItems { get; set; }
        public List<PhraseItemModel> WorkTypes { get; set; }
        public List<PhraseItemModel> Hours { get; set; }
        public List<PhraseItemModel> Minutes { get; set; }
        public List<PhraseItemModel> ShiftTypes { get; set; }
        public List<PPEModel> PPEs { get; set; }
        public List<HireCompanyModel> HireCompanies { get; set; }
        /// <summary>
        /// ShiftTypeId and ShiftDate are nullable. ShiftDate is a DateTime here, while the
        /// per-employee start dates in ShiftEmployeeModel are strings.
        /// </summary>
        public byte? ShiftTypeId { get; set; }
        public DateTime? ShiftDate { get; set; }
        public bool MeetAtSite { get; set; }
        public bool HasDepotStartTime { get; set; }
        public string DepotName { get; set; }
        public bool SendJobPackEmail { get; set; }
        public bool ShowWorkType { get; set; }
        public bool PPEModuleEnabled { get; set; }
        public bool ShopStewartReadOnlyAccess { get; set; }
        public bool CreditHold { get; set; }
        public bool AllowInductionOverride { get; set; }
        public bool AllowConfirmedShiftEmployeeDelete { get; set; }
        public bool ShowCreateOwnDocket { get; set; }
        public bool ShowCreateTeamDocket { get; set; }
        public string SupervisorLinkedShiftWarning { get; set; }
        public bool AppDocketPerEmployee { get; set; }
    }
}
