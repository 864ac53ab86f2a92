/*
 * Gathers everything describing one shift: its job and type, depot and quantities, start and
 * finish times, contacts, location, purchase order and TMP values. It also holds cancellation and
 * permit state, settings flags and dropdown lists. Each time is split into a date string plus two
 * nullable byte parts, and the Hours and Minutes lists sit beside them. Several values appear at
 * more than one level, such as three purchase order numbers and two TMP numbers, held side by side
 * with no logic choosing between them. Ids are nullable, flags default to false and lists to null.
 */
using System.Collections.Generic;
namespace RennoNia.Models.Shift.Operations
{
    public class ShiftDetailsModel
    {
        public int? ShiftId { get; set; }
        public int? JobId { get; set; }

        public byte? ShiftTypeId { get; set; }
        public string ShiftType { get; set; }
        public string ShiftDate { get; set; }

        /// <summary>
        /// DepotId is a byte? here, while the job models use an int? DepotId, so depot values above
        /// 255 cannot be held in this class.
        /// </summary>
        public byte? DepotId { get; set; }
        public string DepotName { get; set; }
        public bool DefaultMeetAtSite { get; set; }
        public bool HasMeetAtDepotEmployees { get; set; }
        /// <summary>
        /// Required quantities are nullable shorts, so null means unset rather than zero.
        /// </summary>
        public short? QtyEmployeesRequired { get; set; }
        public short? QtyVehiclesRequired { get; set; }
        public short? QtyTMAsRequired { get; set; }
        public short? QtyArrowboardsRequired { get; set; }
        public short? RadiosRequired { get; set; }

        public string DepotStartDate { get; set; }
        /// <summary>
        /// Depot start is split into DepotStartDate text and two nullable bytes. Site start and
        /// finish follow the same three-part pattern, and no combined DateTime is kept.
        /// </summary>
        public byte? StartDepot_H { get; set; }
        public byte? StartDepot_M { get; set; }

        public string SiteStartDate { get; set; }
        public byte? StartSite_H { get; set; }
        public byte? StartSite_M { get; set; }

        public string FinishDate { get; set; }
        public byte? FinishH { get; set; }
        public byte? FinishM { get; set; }

        /// <summary>
        /// UseSavedContacts sits beside both a saved ClientContactId with its text and free-text
        /// site contact fields. The class does not choose between them.
        /// </summary>
        public bool UseSavedContacts { get; set; }
        public int? ClientContactId { get; set; }
        public string ClientContactName { get; set; }
        public string ClientContactMobilePhone { get; set; }
        public string ClientContactEmail { get; set; }

        public string SiteContactName { get; set; }
        public string SiteContactMobile { get; set; }
        public string SiteContactEmail { get; set; }
        public string ShiftComments { get; set; }
        public string AfterCareComments { get; set; }
        public string AfterCareReturnDue { get; set; }
        public string AfterCareReturnActual { get; set; }
        public string BookingId { get; set; }

        /// <summary>
        /// Location follows the same layout: a flag, a saved LocationID with its text, and
        /// free-text ShiftLocation, MelwayReference and Landmark.
        /// </summary>
        public bool UseSavedLocation { get; set; }
        public int? LocationID { get; set; }
        public string LocationDescription { get; set; }
        public string LocationMelwayReference { get; set; }
        public string LocationLandmark { get; set; }
        public string ShiftLocation { get; set; }
        public string MelwayReference { get; set; }
        public string Landmark { get; set; }
        /// <summary>
        /// Nullable decimal coordinates. Either can be null on its own.
        /// </summary>
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }

        /// <summary>
        /// PurchaseOrderNo sits alongside ProjectPurchaseOrderNo and JobPurchaseOrderNo as
        /// independent strings.
        /// </summary>
        public string PurchaseOrderNo { get; set; }
        public string ProjectPurchaseOrderNo { get; set; }
        public string JobPurchaseOrderNo { get; set; }

        /// <summary>
        /// TMPNumber and JobTMPNumber are kept apart in the same way.
        /// </summary>
        public string TMPNumber { get; set; }
        public string JobTMPNumber { get; set; }

        public int? ClientID { get; set; }
        public string CompanyName { get; set; }
        public string CrewCode { get; set; }
        public string WorkType { get; set; }

        public bool IncidentOccurred { get; set; }
        public string TakePassengerWarning { get; set; }

        public string ShiftReportFileName { get; set; }
        public bool ShiftReportCreated { get; set; }

        /// <summary>
        /// Active defaults to false in a fresh instance. Cancellation details are separate strings,
        /// including two for who cancelled.
        /// </summary>
        public bool Active { get; set; }
        public string CancelledDateTime { get; set; }
        public string CancelledByName { get; set; }
        public string CancelledByUser { get; set; }
        public bool Tentative { get; set; }
        public string CreatedByUser { get; set; }
        public string CreatedDate { get; set; }
        public bool AddedToDocket { get; set; }
        public bool EmployeeOnTheDocket { get; set; }

        public bool CreditHold { get; set; }

        public bool ShowCrewCode { get; set; }
        public bool ShowWorkType { get; set; }

        /// <summary>
        /// Notice values are nullable shorts, so they cannot exceed 32767.
        /// </summary>
        public short? ShiftCancelFeeNoticeMins { get; set; }
        public short? ShiftCancelPaymentNoticeMins { get; set; }

        /// <summary>
        /// Every Mandatory flag defaults to false, so nothing is required unless it is set.
        /// </summary>
        public bool MandatorySiteContact { get; set; }
        public bool MandatoryClientContact { get; set; }
        public bool MandatoryJobOrShiftPO { get; set; }
        public bool MandatoryPO { get; set; }
        public bool MandatoryShiftFinishTime { get; set; }
        public bool ShowOldAfterCareOnShift { get; set; }

        public bool ShopStewartReadOnlyAccess { get; set; }

        /// <summary>
        /// Permit times are strings, like the other dates here.
        /// </summary>
        public string ShiftPermitName { get; set; }
        public string PermitActivatedDateTime { get; set; }
        public string PermitDeactivatedDateTime { get; set; }
        public bool IsDeletable { get; set; }

        /// <summary>
        /// A nullable byte id paired with its name text and the ChargeTypes list.
        /// </summary>
        public byte? ChargeTypeId { get; set; }
        public string ChargeTypeName { get; set; }

        public bool DistanceWorkAllowance { get; set; }

        public bool IgnoreChecklistRequirement { get; set; }

        /// <summary>
        /// A warning string and a flag for linked shifts, held separately.
        /// </summary>
        public string SupervisorLinkedShiftWarning { get; set; }
        public bool HasInvalidLinkedShifts { get; set; }

        public bool ShowTeamDocketWarning { get; set; }

        //Drop downs
        public List<PhraseItemModel> Depots { get; set; }
        /// <summary>
        /// Every dropdown list is null until assigned, not empty.
        /// </summary>
        public List<PhraseItemModel> ShiftTypes { get; set; }
        public List<PhraseItemModel> ClientLocations { get; set; }
        public List<PhraseItemModel> ClientContacts { get; set; }
        public List<PhraseItemModel> Hours { get; set; }
        public List<PhraseItemModel> Minutes { get; set; }
        public List<PhraseItemModel> ChargeTypes { get; set; }
    }
}
