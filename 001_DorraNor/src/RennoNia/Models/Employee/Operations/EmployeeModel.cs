/*
 * Defines employee lookup and availability data: two request shapes with filters and a PageNumber,
 * and row shapes with one row per employee. AvailableEmployeeListModel bundles rows with depot and
 * shift-type choice lists and their defaults; EmployeeLookupItem is a wider row with location,
 * licence and warning fields. Every list starts null until assigned.
 */
using System.Collections.Generic;

namespace RennoNia.Models.Employee.Operations
{
    public class AvailableEmployeeListModel
    {
        public bool CanSwapDepots { get; set; }
        public int? DefaultDepotId { get; set; }
        /// <summary>
        /// DefaultShiftTypeId is an int? while EmployeeAvailabilityRequest holds ShiftTypeId as a
        /// byte?, so copying the default into a request needs a cast that wraps above 255, turning
        /// 300 into 44.
        /// </summary>
        public int? DefaultShiftTypeId { get; set; }
        public List<EmployeeItemModel> AvailableEmployees { get; set; }
        public List<PhraseItemModel> Depots { get; set; }
        public List<PhraseItemModel> ShiftTypes { get; set; }
    }

    public class EmployeeLookupItem
    {
        public int EmployeeId { get; set; }
        public int? EmployeeDepotId { get; set; }
        public string EmployeeName { get; set; }
        public string PictureFileName { get; set; }
        public string Suburb { get; set; }
        public short? TakeHomeVehicleId { get; set; }
        public string TakeHomeVehicleTypeName { get; set; }
        public string TCLevel { get; set; }
        public string JobLastWorkedDate { get; set; }
        public string TopLicense { get; set; }
        public string UnavailabilityReason { get; set; }
        public string DayWiseUnavailabilityReason { get; set; }
        /// <summary>
        /// Latitude and Longitude are decimal?, so a row can have no position.
        /// </summary>
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public int? FatigueManagementDays { get; set; }
        public string MobilePhone { get; set; }
        public bool CreateOwnDocket { get; set; }
        public bool FirstAid { get; set; }
        public string DriverWarningText { get; set; }
        public bool Preferred { get; set; }
        public string PreferredEmployeeComments { get; set; }
    }

    public class EmployeeLookupRequest
    {
        public int ShiftId { get; set; }
        /// <summary>
        /// Each Override flag and FirstAid read as false, and PageNumber as 0, when a caller leaves
        /// them unset.
        /// </summary>
        public bool OverrideAvailable { get; set; }
        public bool OverrideDepot { get; set; }
        public bool OverrideInduction { get; set; }
        public bool FirstAid { get; set; }
        public string EmployeeName { get; set; }
        public string TCLevel { get; set; }
        public int PageNumber { get; set; }
        public bool OnlyData { get; set; }
    }

    public class EmployeeAvailabilityRequest
    {
        public int? DepotId { get; set; }
        public string ShiftDate { get; set; }
        public byte? ShiftTypeId { get; set; }
        public string EmployeeName { get; set; }
        public int PageNumber { get; set; }
        public bool OnlyData { get; set; }
    }

    public class EmployeeItemModel
    {
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public string Mobile { get; set; }
        public string Suburb { get; set; }
        public string PreviousShiftDate { get; set; }
        public string PreviousShiftType { get; set; }
        public string NextShiftDate { get; set; }
        public string NextShiftType { get; set; }
        public string TicketNames { get; set; }
        public int? FatigueManagementDays { get; set; }
        public string OverworkWarning { get; set; }
    }

    public class EmployeeWorkHourItem
    {
        public int EmployeeId { get; set; }
        /// <summary>
        /// WorkHours is a decimal here but a double on EmployeeWorkTimeItem, so moving values
        /// between them needs an explicit conversion.
        /// </summary>
        public decimal WorkHours { get; set; }
    }
}
