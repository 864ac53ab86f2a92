/*
 * One ticket on a job, with a LinkedItem, nullable ids, creator text, a date string and an Active
 * flag.
 */
using RennoNia.Models.Core;

namespace RennoNia.Models.Job
{
    public class JobTicketModel
    {
        public LinkedItem JobTicketItem { get; set; }
        public int? JobTicketId { get; set; }
        public int? JobId { get; set; }
        /// <summary>
        /// TicketId is a short, unlike the int JobTicketId and JobId.
        /// </summary>
        public short? TicketId { get; set; }
        public string TicketName { get; set; }
        public string CreatedByUser { get; set; }
        public string CreatedDate { get; set; }
        public bool Active { get; set; }
    }
}
