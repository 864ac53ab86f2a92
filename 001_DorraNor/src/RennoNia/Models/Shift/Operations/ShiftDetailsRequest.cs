/*
 * Carries optional shift and job ids plus an OnlyData flag.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class ShiftDetailsRequest
    {
        public int? ShiftId { get; set; }
        public int? JobId { get; set; }
        public bool OnlyData { get; set; }
    }
}
