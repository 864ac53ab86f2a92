/*
 * Wraps confirmation rows with the current depot id, a depot swap flag and the depot options as
 * phrase items.
 */
using System.Collections.Generic;

namespace RennoNia.Models.Shift.Operations
{
    public class ShiftEmployeeConfirmationListModel
    {
        public List<ShiftEmployeeConfirmationItemModel> ShiftEmployeeConfirmationItems { get; set; }
        public int DepotId { get; set; }
        public bool CanSwapDepots { get; set; }
        public List<PhraseItemModel> Depots { get; set; }
    }
}
