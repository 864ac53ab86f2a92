/*
 * Holds one shift vehicle's details for display, copied in from a ShiftVehicleModel by Update. The
 * properties are plain auto-properties, so neither Update nor a direct set raises the
 * PropertyChanged event that ViewModelBase offers.
 */
using RennoNia.Models.Core;
using RennoNia.Models.Shift;

namespace DorraNor.ViewModels.Shift
{
    /// <summary>
    /// One vehicle of a shift with its driver, filled by Update.
    /// </summary>
    public class ShiftVehicleViewModel : ViewModelBase
    {
        public int ShiftVehicleId { get; set; }
        public string Vehicle { get; set; }
        public string Driver { get; set; }
        public string TakePassengerDescription { get; set; }
        public string OnProjectSiteText { get; set; }
        public LinkedItem DriverEmployee { get; set; }
        public bool DriverEmployeeConfirmed { get; set; }
        public bool DriverEmployeeNoShow { get; set; }

        /// <summary>
        /// Overwrites every field from model. No change notice is raised, so a view already bound
        /// to this object will not show the new values. A null model throws at the first read.
        /// </summary>
        public void Update(ShiftVehicleModel model)
        {
            ShiftVehicleId = model.ShiftVehicleId;
            Vehicle = model.Vehicle;
            Driver = model.Driver;
            TakePassengerDescription = model.TakePassengerDescription;
            OnProjectSiteText = model.OnProjectSiteText;
            DriverEmployee = model.DriverEmployee;
            DriverEmployeeConfirmed = model.DriverEmployeeConfirmed;
            DriverEmployeeNoShow = model.DriverEmployeeNoShow;
        }
    }
}
