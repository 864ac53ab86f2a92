/*
 * One row in a shift list, with type, client, location and status, the employees both as plain
 * names and as flagged items, required counts, and flags saying whether each kind of resource is
 * fully selected.
 */
using System.Collections.Generic;
using RennoNia.Models.Core;
using RennoNia.Models.Shift.Operations;

namespace RennoNia.Models.Shift {
    public class ShiftItemModel 
    {
        public int ShiftId { get; set; }
        public byte? ShiftTypeId { get; set; }
        public string ShiftTypeName { get; set; }
        public int? ClientId { get; set; }
        public string ClientName { get; set; }
        public string Location { get; set; }
        public bool Active { get; set; }
        public bool Tentative { get; set; }
        /// <summary>
        /// EmployeeNames and ShiftEmployees are independent lists; only the latter carries
        /// per-employee role and response flags.
        /// </summary>
        public List<string> EmployeeNames { get; set; }
        public List<ShiftEmployeeItem> ShiftEmployees { get; set; }
        /// <summary>
        /// Required counts are nullable shorts, so a missing requirement stays distinct from zero,
        /// while the selection flags beside them default to false.
        /// </summary>
        public short? RequiredEmployees { get; set; }
        public short? RequiredVehicles { get; set; }
        public short? RequiredArrowboards { get; set; }
        public bool AllEmployeesSelected { get; set; }
        public bool AllEmployeesConfirmed { get; set; }
        public bool AllVehiclesSelected { get; set; }
        public bool AllArrowboardsSelected { get; set; }
    }
}
