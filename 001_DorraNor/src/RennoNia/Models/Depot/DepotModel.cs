/*
 * A depot lookup request takes a depot id and optional job id; the result lists
 * credit-hold-flagged clients and site allowances.
 */
using System.Collections.Generic;
using RennoNia.Models.Client;

namespace RennoNia.Models.Depot
{
    public class DepotLinkedLookupRequest
    {
        public int DepotId { get; set; }
        public int? JobId { get; set; }
    }

    public class DepotLinkedLookupModel
    {
        public List<ClientPhraseItemModel> Clients { get; set; }
        public List<PhraseItemModel> SiteAllowances { get; set; }
    }
}
