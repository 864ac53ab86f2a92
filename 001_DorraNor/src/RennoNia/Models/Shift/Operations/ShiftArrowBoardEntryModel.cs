/*
 * Holds a shift's arrow board rows, hire company and board type options, and two access and credit
 * flags.
 */
using System.Collections.Generic;
namespace RennoNia.Models.Shift.Operations
{
    public class ShiftArrowBoardEntryModel
    {
        /// <summary>
        /// Non-nullable shift id that reads 0 if never set.
        /// </summary>
        public int ShiftId { get; set; }
        public List<ShiftArrowBoardModel> ShiftArrowBoards { get; set; }

        //Drop Downs
        public List<PhraseItemModel> HireCompanies { get; set; }
        public List<PhraseItemModel> ArrowBoardTypes { get; set; }

        //Security settings
        public bool ShopStewartReadOnlyAccess { get; set; }
        public bool CreditHold { get; set; }
    }
}
