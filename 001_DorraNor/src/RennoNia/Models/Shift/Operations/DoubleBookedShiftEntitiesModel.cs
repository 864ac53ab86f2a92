/*
 * Groups double-booked employees, vehicles and arrow boards for one shift date and depot, each in
 * a list of its own item type. CanSwapDepot is a separate flag, and no list is initialised, so
 * each starts as null.
 */
using System.Collections.Generic;

namespace RennoNia.Models.Shift.Operations
{
    public class DoubleBookedShiftEntitiesModel
    {
        public int? ShiftId { get; set; }
        public string ShiftDate { get; set; }
        public int? DepotId { get; set; }
        public string DepotName { get; set; }
        public bool CanSwapDepot { get; set; }
        public List<DoubleBookedShiftEmployeeItem> ShiftEmployees { get; set; }
        public List<DoubleBookedShiftVehicleItem> ShiftVehicles { get; set; }
        public List<DoubleBookedShiftArrowBoardItem> ArrowBoards { get; set; }
    }
}
