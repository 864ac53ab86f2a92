/*
 * Bundles lookups tied to one client: project, contact and job location lists plus a DocketEmail
 * string.
 */
using System.Collections.Generic;

namespace RennoNia.Models.Client
{
    public class ClientLinkedLookupModel
    {
        public List<PhraseItemModel> Projects { get; set; }
        public List<PhraseItemModel> ClientContacts { get; set; }
        public List<PhraseItemModel> JobLocations { get; set; }
        public string DocketEmail { get; set; }
    }
}
