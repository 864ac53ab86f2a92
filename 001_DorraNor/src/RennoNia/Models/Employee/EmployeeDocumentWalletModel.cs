using System.Collections.Generic;
using RennoNia.Models.Core;

namespace RennoNia.Models.Employee
{
    /// <summary>
    /// Employee model for DocumentWallet View
    /// </summary>
    public class EmployeeDocumentWalletModel
    {
        /// <summary>
        /// Null until it is set; nothing here creates the list.
        /// </summary>
        public List<DocumentItem> Documents { get; set; }
    }
}
