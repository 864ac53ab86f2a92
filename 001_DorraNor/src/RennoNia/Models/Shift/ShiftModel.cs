/*
 * Core shift record: its reference and id, depot, client, location with coordinates, date and
 * type, site contact, comments, depot and site start times, and permit activation times as text.
 */
using System;
using RennoNia.Models.Core;

namespace RennoNia.Models.Shift
{
    public class ShiftModel
    {
        /// <summary>
        /// Shift reference sits beside the plain ShiftID integer; the two are set independently.
        /// </summary>
        public LinkedItem Shift { get; set; }
        public int ShiftID { get; set; }

        /// <summary>
        /// DepotID is a nullable byte, so it can hold depot ids only from 0 to 255.
        /// </summary>
        public byte? DepotID { get; set; }
        public string DepotName { get; set; }

        public int? ClientId { get; set; }
        public string ClientName { get; set; }

        public string Location { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }

        public DateTime? ShiftDate { get; set; }
        public byte? ShiftTypeID { get; set; }
        public string ShiftType { get; set; }

        public string SiteContactName { get; set; }
        public string SiteContactMobile { get; set; }
        public string ShiftComments { get; set; }

        /// <summary>
        /// Start times are split into date text plus byte hours and minutes, matching
        /// ShiftEmployeeModel's layout.
        /// </summary>
        public string DepotStartDate { get; set; }
        public byte? StartDepotHours { get; set; }
        public byte? StartDepotMinutes { get; set; }

        public string SiteStartDate { get; set; }
        public byte? StartSiteHours { get; set; }
        public byte? StartSiteMinutes { get; set; }

        /// <summary>
        /// Permit times are text, and each stays null until set.
        /// </summary>
        public string PermitActivatedDateTime { get; set; }
        public string PermitDeactivatedDateTime { get; set; }
    }
}
