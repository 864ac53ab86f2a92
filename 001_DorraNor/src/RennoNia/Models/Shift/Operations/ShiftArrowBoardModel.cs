/*
 * Holds one shift arrow board record. ShiftId is required, while ShiftArrowBoardId and
 * ArrowBoardId are nullable, and the Hire flag sits beside hire type, company and rego fields.
 * RennoNia.Models.Shift declares another class with the same name, so code importing both
 * namespaces must qualify it.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class ShiftArrowBoardModel 
    {
        public int? ShiftArrowBoardId { get; set; }
        public int ShiftId { get; set; }
        public short? ArrowBoardId { get; set; }
        
        public bool OverrideDepot { get; set; }
        public bool Hire { get; set; }
        public byte? HireArrowBoardTypeId { get; set; }
        public string HireArrowBoardType { get; set; }
        public short? HireCompanyId { get; set; }
        public string HireCompany { get; set; }
        public string HireRego { get; set; }
        public string Description { get; set; }
        public bool InternalHire { get; set; }
    }
}
