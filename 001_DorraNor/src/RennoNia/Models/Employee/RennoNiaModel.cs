/*
 * Defines employee leave and work-time data. Leave comes in three shapes: EmployeeLeaveEntryModel
 * pairs nullable ids and dates with reason and shift-type choice lists, EmployeeLeaveItem holds
 * the reason and shift types as text, and EmployeeLeaveRequest holds them as non-null ids. Work
 * time is a list of rows keyed by a LinkedItem, each with its own valid flag and error text.
 */
using NodaTime;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RennoNia.Models.Employee
{
    #region Employee Leave

    public class EmployeeLeaveEntryModel
    {
        /// <summary>
        /// Every field is nullable, so an entry can be built with only its choice lists filled.
        /// </summary>
        public int? EmployeeUnavailableId { get; set; }
        public int? EmployeeId { get; set; }
        public short? UnavailableReasonId { get; set; }
        public byte? UnavailableShiftTypeId { get; set; }
        public DateTime? StartDate { get; set; }
        public byte? StartShiftTypeId { get; set; }
        public DateTime? FinishDate { get; set; }
        public byte? FinishShiftTypeId { get; set; }
        public string Comments { get; set; }
        public string LeaveStatus { get; set; }
        public List<PhraseItemModel> UnavailableReasons { get; set; }
        public List<PhraseItemModel> ShiftTypes { get; set; }
        public List<PhraseItemModel> UnavailableShiftTypes { get; set; }
    }

    public class EmployeeWorkTimeValidationResult
    {
        public bool ValidWorkTime { get; set; }
        public string ValidationError { get; set; }
    }

    #endregion Employee Leave

    #region Employee WorkTime

    public class EmployeeWorkTimeRequest
    {
        public string WorkDate { get; set; }
    }

    public class EmployeeWorkTimeModel
    {
        public List<EmployeeWorkTimeItem> EmployeeWorkTimeItems { get; set; }
    }

    public class EmployeeWorkTimeItem
    {
        public Core.LinkedItem ShiftDocketEmployee { get; set; }
        public string ShiftDate { get; set; }
        public string ShiftType { get; set; }
        public string Depot { get; set; }
        public string Client { get; set; }
        public string Location { get; set; }
        public string WorkType { get; set; }
        public string StartDateTime { get; set; }
        public string FinishDateTime { get; set; }
        public string BreakStartDateTime { get; set; }
        /// <summary>
        /// BreakMinutes is a byte?, so a break can be absent and can't exceed 255 minutes;
        /// WorkHours and WorkMinutes are separate doubles that nothing here keeps in step.
        /// </summary>
        public byte? BreakMinutes { get; set; }
        public double WorkHours { get; set; }
        public double WorkMinutes { get; set; }
        public bool ValidWorkTimes { get; set; }
        public string WorkTimeError { get; set; }
    }

    #endregion Employee WorkTime

    #region Employee Leave

    public class EmployeeLeaveItem
    {
        public Core.LinkedItem EmployeeUnavailableItem { get; set; }
        /// <summary>
        /// EmployeeUnavailableId is a non-null int here beside the LinkedItem reference, while the
        /// entry and request models hold it as int?.
        /// </summary>
        public int EmployeeUnavailableId { get; set; }
        public int? EmployeeId { get; set; }
        public string UnavailableReason { get; set; }
        public string UnavailableShiftType { get; set; }
        public DateTime? StartDate { get; set; }
        public string StartShiftType { get; set; }
        public DateTime? FinishDate { get; set; }
        public string FinishShiftType { get; set; }
        public string Comments { get; set; }
        public string LeaveStatus { get; set; }
    }

    public class EmployeeLeaveRequest
    {
        /// <summary>
        /// EmployeeUnavailableId is the only nullable id here, so it can be left out, while
        /// EmployeeId, the reason id and the three shift-type ids read as 0 when unset.
        /// </summary>
        public int? EmployeeUnavailableId { get; set; }
        public int EmployeeId { get; set; }
        public short UnavailableReasonId { get; set; }
        public byte UnavailableShiftTypeId { get; set; }
        [Obsolete("This property is obsolete in favour of LeaveStartDate field. Property is here to support older version of TC Mobile app e.g Android App <=1.4.18, iOS App <=1.4.18. Property can be removed when everybody is migrated to Android App >=1.4.19 and iOS App >=1.4.19")]
        public DateTime? StartDate { get; set; }
        public string LeaveStartDate { get; set; }
        public byte StartShiftTypeId { get; set; }
        [Obsolete("This property is obsolete in favour of LeaveFinishDate field. Property is here to support older version of TC Mobile app e.g Android App <=1.4.18, iOS App <=1.4.18. Property can be removed when everybody is migrated to Android App >=1.4.19 and iOS App >=1.4.19")]
        public DateTime? FinishDate { get; set; }
        public string LeaveFinishDate { get; set; }
        public byte FinishShiftTypeId { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// LeaveStatus is a byte? here but a string in the entry and item models, so mapping
        /// between them needs a conversion both ways.
        /// </summary>
        public byte? LeaveStatus { get; set; }
    }

    #endregion Employee Leave
}
