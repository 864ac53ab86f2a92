/*
 * Carries arrow board lookup data: a request with shift id, depot-override flag and page number,
 * and result items with a short id and Rego, Make, Model and Description strings.
 */
namespace RennoNia.Models.ArrowBoard
{
    public class ArrowBoardLookupItem
    {
        public short ArrowBoardId { get; set; }
        public string Rego { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string Description { get; set; }
    }

    public class ArrowBoardLookupRequest
    {
        public int ShiftId { get; set; }
        public bool OverrideDepot { get; set; }
        public int PageNumber { get; set; }
    }
}
