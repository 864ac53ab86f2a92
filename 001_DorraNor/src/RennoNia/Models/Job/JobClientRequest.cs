/*
 * Carries an optional depot id, an optional client id and one boolean flag.
 */
namespace RennoNia.Models.Job
{
    public class JobClientRequest
    {
        public bool ShowClientDepot { get; set; }
        public int? DepotId { get; set; }
        public int? ClientId { get; set; }
    }
}
