/*
 * Sets OverrideAvailable on one record, with an integer entity type id carried alongside the
 * record id.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class UpdateDoubleBookedEntityRequest
    {
        public int RecordId { get; set; }
        public int DoubleBookedEntityTypeId { get; set; }
        public bool OverrideAvailable { get; set; }
    }
}
