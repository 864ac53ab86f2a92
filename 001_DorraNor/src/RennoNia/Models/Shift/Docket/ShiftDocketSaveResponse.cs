/*
 * Save outcome: a Saved flag, error text, and three flags for specific non-saved cases.
 */
namespace RennoNia.Models.Shift.Docket
{
    public class ShiftDocketSaveResponse
    {
        public bool Saved { get; set; }
        public string Error { get; set; }
        public bool AlreadyApproved { get; set; }
        public bool DocketCreatedByChanged { get; set; }
        public bool ConcurrencyError { get; set; }
    }
}
