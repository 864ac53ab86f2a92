/*
 * Job list filter with optional depot, status and client ids, a page number and two flags.
 */
namespace RennoNia.Models.Job
{
    public class JobListRequest
    {
        public int? DepotId { get; set; }
        public byte? JobStatusId { get; set; }
        public int? ClientId { get; set; }
        public bool JobsInUserDepot { get; set; }
        /// <summary>
        /// A plain int that defaults to 0.
        /// </summary>
        public int PageNumber { get; set; }
        public bool OnlyData { get; set; }
    }
}
