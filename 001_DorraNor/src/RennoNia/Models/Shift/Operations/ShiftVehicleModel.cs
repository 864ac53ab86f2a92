/*
 * One vehicle on a shift. It carries both a VehicleId with description and rego and a set of Hire
 * fields with the Hire flag beside them, plus driver, override flags and warning texts.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class ShiftVehicleModel
    {
        /// <summary>
        /// ShiftVehicleId is nullable while ShiftId is not, so a row can lack its own id yet still
        /// name a shift, with ShiftId reading 0 when unset.
        /// </summary>
        public int? ShiftVehicleId { get; set; }
        public int ShiftId { get; set; }

        /// <summary>
        /// VehicleId and HireCompanyId are shorts and HireVehicleTypeId is a byte, all narrower
        /// than the int ids elsewhere.
        /// </summary>
        public short? VehicleId { get; set; }
        public string Description { get; set; }
        public string Rego { get; set; }
        public string DriverName { get; set; }
        /// <summary>
        /// The three Override flags default to false.
        /// </summary>
        public bool OverrideAvailable { get; set; }
        public bool OverrideDepot { get; set; }
        public bool OverrideTakeHome { get; set; }
        public bool Hire { get; set; }
        public byte? HireVehicleTypeId { get; set; }
        public string HireVehicleType { get; set; }
        public short? HireCompanyId { get; set; }
        public string HireCompany { get; set; }
        public string HireRego { get; set; }
        public bool HireRoofMountedArrowBoard { get; set; }
        public bool InternalHire { get; set; }
        /// <summary>
        /// Nullable, so a row may name no driver shift employee.
        /// </summary>
        public int? DriverShiftEmployeeId { get; set; }
        public string LicenceWarning { get; set; }
        public bool IsTMA { get; set; }
        public bool AddedToDocket { get; set; }
        public string OnProjectSiteText { get; set; }
        public string DriverWarningText { get; set; }
    }
}
