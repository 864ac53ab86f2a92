/*
 * An arrow board on a docket: its id, type text and rego.
 */
namespace RennoNia.Models.Shift.Docket
{
    public class ShiftDocketArrowBoardModel
    {
        public int ShiftDocketArrowBoardId { get; set; }
        public string Type { get; set; }
        public string Rego { get; set; }
    }
}
