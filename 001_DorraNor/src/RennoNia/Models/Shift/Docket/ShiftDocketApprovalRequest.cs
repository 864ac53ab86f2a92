/*
 * Carries one docket approval: approver, signature bytes, time, fields for when the supervisor is
 * not available, an optional rating and an optional position.
 */
using System;

namespace RennoNia.Models.Shift.Docket
{
    public class ShiftDocketApprovalRequest
    {
        public int ShiftDocketId { get; set; }
        public string ApprovedBy { get; set; }
        public string SupervisorEmail { get; set; }
        /// <summary>
        /// Raw bytes. SignatureNotAvailableReason sits beside it as text.
        /// </summary>
        public byte[] Signature { get; set; }
        public DateTime ApprovedDateTime { get; set; }

        public bool SupervisorNotAvailable { get; set; }
        /// <summary>
        /// A nullable byte, so null means no rating and values fit 0–255.
        /// </summary>
        public byte? Rating { get; set; }
        public string RatingComments { get; set; }
        public string ApprovalCode { get; set; }
        public string NotAvailableReason { get; set; }
        public bool VerbalApproval { get; set; }
        public string SignatureNotAvailableReason { get; set; }

        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string Address { get; set; }
    }
}
