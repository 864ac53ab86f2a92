/*
 * Gathers a shift's identity, its start and finish dates and times as display text, and its
 * cancellation details, with Hours and Minutes phrase lists for one form.
 */
using System.Collections.Generic;

namespace RennoNia.Models.Shift.Operations
{
    public class ShiftCancellationDetailsModel
    {
        public int ShiftId { get; set; }
        public string ShiftType { get; set; }
        public string ShiftDate { get; set; }
        public string ShiftDateTime { get; set; }
        public string DepotName { get; set; }
        public string CompanyName { get; set; }
        public string StartDepotTime { get; set; }
        public string DepotStartDate { get; set; }
        public string StartSiteTime { get; set; }
        public string SiteStartDate { get; set; }
        public string FinishTime { get; set; }
        public string FinishDate { get; set; }
        public string Location { get; set; }
        public string ContactName { get; set; }

        public bool Active { get; set; }

        /// <summary>
        /// CancelH and CancelM are nullable bytes that stay null until set, while CancelFee and
        /// CancelPay are plain flags defaulting to false.
        /// </summary>
        public string CancelDate { get; set; }
        public byte? CancelH { get; set; }
        public byte? CancelM { get; set; }
        public bool CancelFee { get; set; }
        public bool CancelPay { get; set; }
        public string CancelByName { get; set; }
        public string CancelByPhone { get; set; }
        public string CancelEnteredByUsername { get; set; }
        public string CancelEnteredDateTime { get; set; }
        /// <summary>
        /// Notice periods in minutes as nullable shorts, so each is capped at 32767 minutes, a
        /// little under 23 days.
        /// </summary>
        public short? ShiftCancelFeeNoticeMins { get; set; }
        public short? ShiftCancelPaymentNoticeMins { get; set; }
        public bool Tentative { get; set; }
        public bool EmployeeOnTheDocket { get; set; }

        /// <summary>
        /// Option lists kept separate from the CancelH and CancelM values themselves.
        /// </summary>
        public List<PhraseItemModel> Hours { get; set; }

        public List<PhraseItemModel> Minutes { get; set; }
    }
}
