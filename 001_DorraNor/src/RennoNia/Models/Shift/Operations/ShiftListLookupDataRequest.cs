/*
 * Lookup key of a text shift date, depot id and shift type id; the ids are not nullable and
 * default to 0.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class ShiftListLookupDataRequest
    {
        public string ShiftDate { get; set; }
        public int DepotId { get; set; }
        public byte ShiftTypeId { get; set; }
    }
}
