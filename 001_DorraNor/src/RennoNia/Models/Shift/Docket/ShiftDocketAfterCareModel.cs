/*
 * One aftercare line on a shift docket. It optionally points to an arrow board or a vehicle and
 * carries a quantity, pickup date text, flags and row version bytes.
 */
namespace RennoNia.Models.Shift.Docket
{
    public class ShiftDocketAfterCareModel
    {
        public int? ShiftDocketAfterCareId { get; set; }
        public byte? EquipmentId { get; set; }
        public string Equipment { get; set; }
        public int? ShiftDocketArrowBoardId { get; set; }
        public int? ShiftDocketVehicleId { get; set; }
        public string ShiftDocketVehicleRego { get; set; }
        /// <summary>
        /// Quantity is a nullable short. EnableQuantity is a separate flag, and nothing here ties
        /// one to the other.
        /// </summary>
        public short? Quantity { get; set; }
        public string PickupDate { get; set; }
        public bool Replacement { get; set; }
        public bool EnableQuantity { get; set; }
        public byte[] RowVersion { get; set; }
        public bool Deleted { get; set; }
    }
}
