/*
 * Bundles job rows with a default depot id, two boolean flags and three dropdown lists.
 */
using System.Collections.Generic;
namespace RennoNia.Models.Job
{
    public class JobListModel
    {
        public List<JobItemModel> Jobs { get; set; }
   
        /// <summary>
        /// Non-nullable, so it reads 0 rather than null when unset.
        /// </summary>
        public int DefaultDepotId { get; set; }
        public bool CanSwapDepots { get; set; }
        public bool UserDepotBasedClients { get; set; }

        // Drop downs
        public List<PhraseItemModel> Depots { get; set; }
        public List<PhraseItemModel> JobStatuses { get; set; }
        public List<PhraseItemModel> Clients { get; set; }
    }
}
