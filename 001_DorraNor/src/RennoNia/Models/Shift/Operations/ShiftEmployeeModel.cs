/*
 * One employee on a shift, either an employee by id or a hire entry with its own company, name and
 * phone. It carries work type, override and role flags, docket and no-show state, start times,
 * coordinates, travel values and a PPE list.
 */
using System.Collections.Generic;

namespace RennoNia.Models.Shift.Operations
{
    public class ShiftEmployeeModel
    {
        /// <summary>
        /// Nullable, unlike the required ShiftId, so a row can exist without a shift employee id.
        /// </summary>
        public int? ShiftEmployeeId { get; set; }
        public int ShiftId { get; set; }
        public int? EmployeeId { get; set; }
        public short? HireCompanyId { get; set; }
        public short? TakeHomeVehicleId { get; set; }
        public string EmployeeName { get; set; }
        public string MobilePhone { get; set; }
        public bool Hire { get; set; }
        public string HireCompany { get; set; }
        public string HireEmployeeName { get; set; }
        public string HireEmployeePhone { get; set; }
        public short? WorkTypeId { get; set; }
        public string WorkTypeName { get; set; }
        /// <summary>
        /// Three separate override flags; each defaults to false, independently of the others.
        /// </summary>
        public bool OverrideAvailable { get; set; }
        public bool OverrideDepot { get; set; }
        public bool OverrideInduction { get; set; }
        public bool FirstAid { get; set; }
        public bool EmployeeWithFirstAid { get; set; }
        public bool Supervisor { get; set; }
        public bool TeamLeader { get; set; }
        public bool MeetAtSite { get; set; }
        public bool Confirmed { get; set; }
        public string DepotName { get; set; }
        public string SMSComments { get; set; }
        public bool SendJobPackEmail { get; set; }
        public bool AddedToDocket { get; set; }
        public bool NoShow { get; set; }
        public string NoShowComment { get; set; }
        public string DepotStartDate { get; set; }
        /// <summary>
        /// Each start time is split into date text plus a byte hour and minute, for example
        /// StartDepotHour 7 and StartDepotMinute 30 for 07:30, and each part may be null.
        /// </summary>
        public byte? StartDepotHour { get; set; }
        public byte? StartDepotMinute { get; set; }
        public string SiteStartDate { get; set; }
        public byte? StartSiteHour { get; set; }
        public byte? StartSiteMinute { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        

        /// <summary>
        /// Hours are decimals, so values like 1.5 fit, and kilometres are shorts capped at 32767.
        /// The Pay pair repeats these types and is stored apart from the plain pair, so they can
        /// differ.
        /// </summary>
        public decimal? TravelHours { get; set; }
        public short? TravelKms { get; set; }
        public decimal? PayTravelHours { get; set; }
        public short? PayTravelKms { get; set; }
        public bool CreateDocket { get; set; }
        public bool HasEmployeeBans { get; set; }
        public bool CreateOwnDocket { get; set; }

        /// <summary>
        /// PPEs assigned to this employee as phrase items, separate from the shift-level PPE lookup
        /// list.
        /// </summary>
        public List<PhraseItemModel> PPEs { get; set; }
    }
}
