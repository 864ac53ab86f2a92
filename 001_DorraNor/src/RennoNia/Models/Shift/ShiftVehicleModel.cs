/*
 * Describes one shift vehicle for display: vehicle and driver as text, the driver's employee
 * reference, and confirmed and no-show flags for that driver.
 */
using RennoNia.Models.Core;

namespace RennoNia.Models.Shift
{
    public class ShiftVehicleModel
    {
        public int ShiftVehicleId { get; set; }
        public string Vehicle { get; set; }
        public string Driver { get; set; }
        public string TakePassengerDescription { get; set; }
        public string OnProjectSiteText { get; set; }
        public LinkedItem DriverEmployee { get; set; }
        public bool DriverEmployeeConfirmed { get; set; }
        public bool DriverEmployeeNoShow { get; set; }
    }
}
