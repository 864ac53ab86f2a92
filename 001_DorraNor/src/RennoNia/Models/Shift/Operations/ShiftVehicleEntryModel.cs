/*
 * A shift's vehicle rows with vehicle type and hire company options and three flags.
 */
using System.Collections.Generic;
using RennoNia.Models.Vehicle;

namespace RennoNia.Models.Shift.Operations
{
    public class ShiftVehicleEntryModel
    {
        public int ShiftId { get; set; }
        /// <summary>
        /// Null until assigned, like the option lists below.
        /// </summary>
        public List<ShiftVehicleModel> ShiftVehicles { get; set; }

        //Drop Downs
        public List<VehicleTypeModel> VehicleTypes { get; set; }
        public List<PhraseItemModel> HireCompanies { get; set; }

        //Security settings
        public bool ShopStewartReadOnlyAccess { get; set; }
        public bool CreditHold { get; set; }
        /// <summary>
        /// Set once for the whole model, apart from each row's own HireRoofMountedArrowBoard.
        /// </summary>
        public bool DefaultHireRoofMountedArrowBoard { get; set; }
    }
}
