/*
 * Holds one shift reference and its linked shift rows, plus flags for supervisors, project and
 * ShopStewartReadOnlyAccess, and a warning text that stays null unless set.
 */
using System.Collections.Generic;
using RennoNia.Models.Core;

namespace RennoNia.Models.Shift.Operations
{
    public class LinkedShiftListModel
    {
        public LinkedItem Shift { get; set; }
        public List<LinkedShiftItem> LinkedShifts { get; set; }
        public bool HasSupervisors { get; set; }
        public bool HasProject { get; set; }
        public bool ShopStewartReadOnlyAccess { get; set; }
        public string SupervisorLinkedShiftWarning { get; set; }
    }
}
