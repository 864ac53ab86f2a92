/*
 * Records a permit action on a shift at a text date-time, with optional decimal coordinates and an
 * address.
 */
namespace RennoNia.Models.Shift
{
    public class ShiftPermitRequest
    {
        public int ShiftId { get; set; }
        public string ActionDateTime { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string Address { get; set; }
    }
}
