/*
 * Project summary carrying its client, location text, purchase order, job contact and site
 * allowance value. Every id except ProjectId is nullable.
 */
namespace RennoNia.Models.Project
{
    public class ProjectItemModel
    {
        /// <summary>
        /// Non-nullable, so an unset ProjectId reads 0.
        /// </summary>
        public int ProjectId { get; set; }
        public string ProjectName { get; set; }

        public int? ClientId { get; set; }

        public int? LocationId { get; set; }
        public string LocationDescription { get; set; }
        public string MelwayReference { get; set; }
        public string Landmark { get; set; }

        public string PurchaseOrderNo { get; set; }

        public int? JobContactId { get; set; }
        public string JobContactName { get; set; }

        public decimal? SiteAllowanceValue { get; set; }
    }
}
