/*
 * Holds one shift row: its id, its date kept as text, its type name, a list of team leader names
 * and three independent yes/no flags.
 */
using System.Collections.Generic;

namespace RennoNia.Models.Shift
{
    public class JobShiftItemModel
    {
        public int ShiftId { get; set; }
        public string ShiftDate { get; set; }
        public string ShiftTypeName { get; set; }
        public List<string> TeamLeaders { get; set; }
        public bool Active { get; set; }
        public bool Tentative { get; set; }
        public bool CreditHold { get; set; }
    }
}
