/*
 * Compact per-employee row with the name and five role and response flags, each defaulting to
 * false when unset.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class ShiftEmployeeItem
    {
        public string EmployeeName { get; set; }
        public bool Supervisor { get; set; }
        public bool TeamLeader { get; set; }
        public bool FirstAid { get; set; }
        public bool Confirmed { get; set; }
        public bool Declined { get; set; }
    }
}
