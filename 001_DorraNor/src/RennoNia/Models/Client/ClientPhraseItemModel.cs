/*
 * Extends PhraseItemModel with a CreditHold flag, and describes a hire company by short id, name
 * and three supply flags.
 */
namespace RennoNia.Models.Client
{
    public class ClientPhraseItemModel : PhraseItemModel
    {
        public bool CreditHold { get; set; }
    }
    
    public class HireCompanyModel
    {
        public short HireCompanyId { get; set; }
        public string HireCompany { get; set; }
        public bool SupplyEmployees { get; set; }
        public bool SupplyVehicles { get; set; }
        public bool SupplyArrowBoards { get; set; }
    }
}
