/*
 * One arrow board entry in a double-booked list, with nullable booking and shift ids, text date
 * and type, and an Override flag. Unlike the employee and vehicle entries, it has no IsLeaveRecord
 * flag.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class DoubleBookedShiftArrowBoardItem
    {
        public int? ShiftArrowBoardId { get; set; }
        public int? ShiftId { get; set; }
        public string ShiftDate { get; set; }
        public string ShiftType { get; set; }
        public string Name { get; set; }
        public bool Override { get; set; }
        public string Client { get; set; }
        public string LocationDescription { get; set; }
        public string JobStatus { get; set; }
    }
}
