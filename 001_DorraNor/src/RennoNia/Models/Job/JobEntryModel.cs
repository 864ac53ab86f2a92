/*
 * Holds one job's editable fields, display text, settings flags and dropdown option lists in a
 * single object. Ids are nullable, so a null JobId or foreign key is distinct from any numeric
 * value, including 0. Dates such as CreatedDate and MOAExpiryDate are kept as strings rather than
 * DateTime, so any parsing or validation happens outside this class. Booleans default to false and
 * lists to null until assigned.
 */
using System.Collections.Generic;
using RennoNia.Models.Client;

namespace RennoNia.Models.Job
{
    public class JobEntryModel
    {
        /// <summary>
        /// Nullable, so null is distinct from 0 and is the value in a fresh instance.
        /// </summary>
        public int? JobId { get; set; }
        public string Title { get; set; }
        public int? DepotId { get; set; }
        public int? ClientId { get; set; }
        public int? ProjectId { get; set; }
        public int? ContactId { get; set; }
        public int? LocationId { get; set; }
        /// <summary>
        /// A byte?, so status ids fit 0–255. JobStatus beside it carries text, and nothing in this
        /// class keeps the two in step.
        /// </summary>
        public byte? JobStatusId { get; set; }
        public int? SiteAllowanceId { get; set; }
        public int? SupervisorEmployeeId { get; set; }
        public int? CreatedByEmployeeId { get; set; }
        public string SiteClient { get; set; }
        public string SiteContact { get; set; }
        public string SiteContactMobile { get; set; }
        public string SiteContactEmail { get; set; }
        public string PlannerComments { get; set; }
        public string PurchaseOrderNo { get; set; }
        public string TMPNumber { get; set; }
        public string MOANumber { get; set; }
        /// <summary>
        /// A string, not a DateTime, so its format is whatever the producer writes and no date
        /// check happens here.
        /// </summary>
        public string MOAExpiryDate { get; set; }
        public string JobStatus { get; set; }
        public string DepotName { get; set; }
        public bool ShowJobSiteAllowance { get; set; }
        public bool ShowJobSiteAllowanceValue { get; set; }
        /// <summary>
        /// Both site allowance values are nullable decimals. The two Show flags default to false
        /// whether or not SiteAllowanceId or SiteAllowanceValue is set.
        /// </summary>
        public decimal? SiteAllowanceValue { get; set; }
        public string CompanyName { get; set; }
        public bool CreditHold { get; set; }
        public bool TravelKm { get; set; }
        public string ProjectName { get; set; }
        public string ProjectPurchaseOrderNumber { get; set; }
        public string ClientContact { get; set; }
        public string ClientContactEmail { get; set; }
        public bool DocketEmailToJobContact { get; set; }
        /// <summary>
        /// UseSavedLocation sits beside two sets of location text: the Location* fields and
        /// JobLocationDescription, MelwayReference and Landmark. The class itself does not choose
        /// between them.
        /// </summary>
        public bool UseSavedLocation { get; set; }
        public string LocationDescription { get; set; }
        public string LocationMelwayReference { get; set; }
        public string LocationLandmark { get; set; }
        public string JobLocationDescription { get; set; }
        public string MelwayReference { get; set; }
        public string Landmark { get; set; }
        /// <summary>
        /// Nullable decimal coordinates. Either can be null on its own, and nothing ties one to the
        /// other.
        /// </summary>
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string SupervisorName { get; set; }
        public string CreatedByName { get; set; }
        public string SiteAllowanceDescription { get; set; }
        public string CreatedDate { get; set; }
        /// <summary>
        /// A byte?, like JobStatusId, so union type ids fit 0–255.
        /// </summary>
        public byte? UnionTypeId { get; set; }
        public string UnionTypeName { get; set; }
        public string DocketEmail { get; set; }
        public bool DistanceWorkAllowance { get; set; }

        public int? BillingCompanyId { get; set; }
        public string BillingCompanyName { get; set; }

        // Security settings
        public bool MandatoryClientContact { get; set; }
        /// <summary>
        /// These flags, like MandatoryClientContact above, default to false, so each requirement
        /// stays off unless it is set.
        /// </summary>
        public bool MandatoryTMPCreatedBy { get; set; }
        public bool ShowPlansAndPermits { get; set; }
        public bool ShowTravel { get; set; }
        public bool MandatoryJobBillingCompany { get; set; }

        // Dropdowns
        public List<PhraseItemModel> Depots { get; set; }
        /// <summary>
        /// Clients uses ClientPhraseItemModel, while every other dropdown here uses
        /// PhraseItemModel. All the lists are null until assigned, so readers must guard against
        /// null rather than expect an empty list.
        /// </summary>
        public List<ClientPhraseItemModel> Clients { get; set; }
        public List<PhraseItemModel> Projects { get; set; }
        public List<PhraseItemModel> ClientContacts { get; set; }
        public List<PhraseItemModel> Locations { get; set; }
        public List<PhraseItemModel> JobStatuses { get; set; }
        public List<PhraseItemModel> SupervisorEmployees { get; set; }
        public List<PhraseItemModel> SiteAllowances { get; set; }
        public List<PhraseItemModel> UnionTypes { get; set; }
        public List<PhraseItemModel> BillingCompanies { get; set; }
    }
}
