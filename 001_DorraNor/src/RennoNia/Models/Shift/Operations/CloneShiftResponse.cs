/*
 * ClonedShiftId is nullable, so a response can carry no new shift id alongside the DoubleBooked
 * flag.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class CloneShiftResponse
    {
        public int? ClonedShiftId { get; set; }
        public string ClonedShiftDate { get; set; }
        public bool DoubleBooked { get; set; }
    }
}
