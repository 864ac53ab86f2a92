/*
 * Returns only the name of the user recorded as cancelling the shift.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class CancelShiftResponse
    {
        public string CancelledByUser { get; set; }
    }
}
