/*
 * Points to a docket by a shift id or a docket id, both optional.
 */
namespace RennoNia.Models.Shift.Docket
{
    public class ShiftDocketRequest
    {
        public int? ShiftId { get; set; }
        public int? ShiftDocketId { get; set; }
    }
}
