/*
 * Returns the saved shift vehicle reference under the property name ShiftVehicel, plus a driver
 * warning text.
 */
using RennoNia.Models.Core;

namespace RennoNia.Models.Shift.Operations
{
    public class SaveShiftVehicleResponse
    {
        public LinkedItem ShiftVehicel { get; set; }
        public string DriverWarningText { get; set; }
    }
}
