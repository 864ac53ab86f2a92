/*
 * Identifies a record to delete by integer id, together with a shift date as text and a depot id.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class DeleteDoubleBookedEntityRequest
    {
        public int RecordId { get; set; }
        public string ShiftDate { get; set; }
        public int DepotId { get; set; }
    }
}
