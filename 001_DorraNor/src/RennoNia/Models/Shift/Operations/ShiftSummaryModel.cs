/*
 * Summarises one shift as a reference plus three flags for project, supervisors and linked shifts.
 */
using RennoNia.Models.Core;

namespace RennoNia.Models.Shift.Operations
{
    public class ShiftSummaryModel
    {
        public LinkedItem Shift { get; set; }
        public bool HasProject { get; set; }
        public bool HasSupervisors { get; set; }
        public bool HasLinkedShifts { get; set; }
    }
}
