/*
 * Minimal docket reference: a nullable id, a nullable approval time and creator text.
 */
using System;

namespace RennoNia.Models.Shift.Docket
{
    public class ShiftDocketItem
    {
        public int? ShiftDocketId { get; set; }
        public DateTime? ApprovedDateTime { get; set; }

        public string CreatedBy { get; set; }
    }
}
