/*
 * One vehicle entry in a double-booked list. It has the same fields as the employee entry,
 * IsLeaveRecord included, but is keyed by a nullable ShiftVehicleId instead.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class DoubleBookedShiftVehicleItem
    {
        public int? ShiftVehicleId { get; set; }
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
