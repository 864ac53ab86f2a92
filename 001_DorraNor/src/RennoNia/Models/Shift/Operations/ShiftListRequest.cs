/*
 * Shift list filter with a date string, optional depot, job, type, client and employee ids, a page
 * number and two flags.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class ShiftListRequest
    {
        /// <summary>
        /// Held as text, so no date parsing happens here.
        /// </summary>
        public string ShiftDate { get; set; }
        public int? DepotId { get; set; }
        public int? JobId { get; set; }
        public byte? ShiftTypeId { get; set; }
        public int? ClientId { get; set; }
        public int? EmployeeId { get; set; }
        public int PageNumber { get; set; }
        public bool ShowCancelled { get; set; }
        public bool OnlyData { get; set; }
    }
}
