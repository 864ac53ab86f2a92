/*
 * Result of a take-over: a success flag and error message text.
 */
namespace RennoNia.Models.Shift.Docket
{
    public class TakeOverShiftDocketResponse
    {
        public bool TakenOver { get; set; }
        public string ErrorMessage { get; set; }
    }
}
