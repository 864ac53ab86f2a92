/*
 * Carries one primary shift reference and the list of shift references to link with it.
 */
using System.Collections.Generic;
using RennoNia.Models.Core;

namespace RennoNia.Models.Shift.Operations
{
    public class AddLinkedShiftRequest
    {
        public LinkedItem PrimaryShift { get; set; }  
        public List<LinkedItem> LinkedShifts { get; set; }
    }
}
