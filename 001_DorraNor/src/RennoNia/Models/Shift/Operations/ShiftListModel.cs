/*
 * Shift rows with default depot and shift type ids, display and read-only flags, and four dropdown
 * lists.
 */
using System.Collections.Generic;

namespace RennoNia.Models.Shift.Operations
{
    public class ShiftListModel
    {
        public bool CanSwapDepots { get; set; }
        /// <summary>
        /// Nullable here, while DefaultDepotId in JobListModel is a plain int.
        /// </summary>
        public int? DefaultDepotId { get; set; }
        public int? DefaultShiftTypeId { get; set; }
        public bool ShowTCsOnHomePage { get; set; }
        public List<ShiftItemModel> Shifts { get; set; }
        public bool ShopStewartReadOnlyAccess { get; set; }

        public List<PhraseItemModel> Clients { get; set; }
        public List<PhraseItemModel> Depots { get; set; }
        public List<PhraseItemModel> ShiftTypes { get; set; }
        public List<PhraseItemModel> Employees { get; set; }
    }
}
