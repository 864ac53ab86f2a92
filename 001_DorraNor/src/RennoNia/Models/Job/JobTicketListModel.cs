/*
 * Pairs a list of job ticket rows with a list of ticket options.
 */
using System.Collections.Generic;
using RennoNia.Models.Core;

namespace RennoNia.Models.Job
{
    public class JobTicketListModel
    {
        public List<JobTicketModel> JobTickets { get; set; }
        public List<PhraseItemModel> Tickets { get; set; }
    }
}
