/*
 * One linked shift row: Record and LinkedShift are separate references, and date, type, project,
 * location and team leader names are carried as display values.
 */
using System.Collections.Generic;
using RennoNia.Models.Core;

namespace RennoNia.Models.Shift.Operations
{
    public class LinkedShiftItem
    {
        public LinkedItem Record { get; set; }
        public LinkedItem LinkedShift { get; set; }
        public string ShiftDate { get; set; }
        public string ShiftType { get; set; }
        public string Project { get; set; }
        public string Location { get; set; }
        public List<string> TeamLeaders { get; set; }
        /// <summary>
        /// Nullable, so an unknown required count stays distinct from zero.
        /// </summary>
        public int? EmployeesRequired { get; set; }
        public bool InvalidLinkedShiftItem { get; set; }
    }
}
