/*
 * Identifies one shift employee to decline and carries an Unavailable flag alongside.
 */
using RennoNia.Models.Core;

namespace RennoNia.Models.Shift.Operations
{
    public class DeclineShiftEmployeeRequest
    {
        public LinkedItem ShiftEmployee { get; set; }
        public bool Unavailable { get; set; }
    }
}
