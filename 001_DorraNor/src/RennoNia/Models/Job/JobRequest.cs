/*
 * Identifies a job and a depot, both optional, plus an OnlyData flag.
 */
namespace RennoNia.Models.Job
{
    public class JobRequest
    {
        public int? JobId { get; set; }
        public int? DepotId { get; set; }
        public bool OnlyData { get; set; }
    }
}
