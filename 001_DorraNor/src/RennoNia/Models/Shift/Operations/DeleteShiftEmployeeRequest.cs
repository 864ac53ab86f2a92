/*
 * Asks to remove one shift employee, with an optional leave range given by start and finish dates
 * and shift types, plus comments.
 */
using System;

namespace RennoNia.Models.Shift.Operations
{
    public class DeleteShiftEmployeeRequest
    {
        public int ShiftEmployeeId { get; set; }
        public bool UnAvailable { get; set; }

        [Obsolete("This property is obsolete in favour of LeaveStartDate field. Property is here to support older version of Ops Mobile app e.g Android App <=1.0.12, iOS App <=1.0.12. Property can be removed when everybody is migrated to Android App >=1.0.13 and iOS App >=1.0.13")]
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// Text counterpart of the obsolete StartDate. The two are separate auto-properties, so
        /// filling one leaves the other null, and any code touching StartDate gets a compile-time
        /// obsolete warning.
        /// </summary>
        public string LeaveStartDate { get; set; }
        public byte? StartShiftTypeId { get; set; }

        [Obsolete("This property is obsolete in favour of LeaveFinishDate field. Property is here to support older version of Ops Mobile app e.g Android App <=1.0.12, iOS App <=1.0.12. Property can be removed when everybody is migrated to Android App >=1.0.13 and iOS App >=1.0.13")]
        public DateTime? FinishDate { get; set; }
        public string LeaveFinishDate { get; set; }
        /// <summary>
        /// The start and finish shift type ids are nullable bytes, so either end of the range can
        /// omit its shift type.
        /// </summary>
        public byte? FinishShiftTypeId { get; set; }
        public string Comments { get; set; }
    }
}
