/*
 * Driver lookup key: a required shift id with optional vehicle, vehicle type and shift vehicle
 * ids.
 */
namespace RennoNia.Models.Shift
{
    public class ShiftVehicleDriverLookupRequest
    {
        public int ShiftId { get; set; }
        public int? VehicleId { get; set; }
        public int? VehicleTypeId { get; set; }
        public int? ShiftVehicleId { get; set; }
    }
}
