/*
 * One employee entry in a double-booked list. ShiftEmployeeId and ShiftId are nullable, and
 * IsLeaveRecord sets leave entries apart from the other entries in the same list.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class DoubleBookedShiftEmployeeItem
    {
        public int? ShiftEmployeeId { get; set; }
        public int? ShiftId { get; set; }
        public string ShiftDate { get; set; }
        public string ShiftType { get; set; }
        public string Name { get; set; }
        public bool Override { get; set; }
        public string Client { get; set; }
        public string LocationDescription { get; set; }
        public string JobStatus { get; set; }
        public bool IsLeaveRecord { get; set; }
    }
}
