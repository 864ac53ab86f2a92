/*
 * Queries double-booked entities by an optional shift id, a date as text and an optional depot id.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class DoubleBookedShiftEntitiesRequest
    {
        public int? ShiftId { get; set; }
        public string ShiftDate { get; set; }
        public int? DepotId { get; set; }
    }
}
