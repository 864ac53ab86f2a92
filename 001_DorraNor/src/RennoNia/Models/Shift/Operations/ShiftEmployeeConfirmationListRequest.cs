/*
 * Asks for confirmation rows from a text start date, for an optional depot, with an OnlyData flag.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class ShiftEmployeeConfirmationListRequest
    {
        public int? DepotId { get; set; }
        public string FromShiftDate { get; set; }
        public bool OnlyData { get; set; }
    }
}
