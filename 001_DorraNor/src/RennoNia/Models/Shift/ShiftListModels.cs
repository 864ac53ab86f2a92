/*
 * Request and reply shapes for shift lists and shift details, all plain properties with no logic.
 * Dates travel as text in most classes, but PastShiftItem.ShiftDate is a nullable DateTime, so
 * code reading both kinds must handle both forms. Shifts and shift employees appear as bare ints
 * in some classes and as LinkedItem in PastShiftItem and ShiftDocumentsRequest.
 */
using System;
using System.Collections.Generic;
using RennoNia.Models.Core;

namespace RennoNia.Models.Shift
{
    /// <summary>
    /// Asks for the employee's shifts from RequestedDate (international date format).
    /// </summary>
    public class ShiftEmployeeRequest
    {
        public string RequestedDate { get; set; }
        public bool IncludeFutureShifts { get; set; }
        public bool ExcludeLinkedShifts { get; set; }
    }

    /// <summary>
    /// Confirm and decline both send this; the action name carries the answer.
    /// </summary>
    public class ShiftEmployeeConfirmationRequest
    {
        public int ShiftEmployeeId { get; set; }
    }

    public class LinkedShiftListRequest
    {
        public int ShiftEmployeeId { get; set; }
    }

    public class LinkedShiftListModel
    {
        /// <summary>
        /// LinkedShifts has no initializer, so it stays null until set; check for null before
        /// enumerating.
        /// </summary>
        public List<LinkedShiftItem> LinkedShifts { get; set; }
    }

    public class LinkedShiftItem
    {
        public int ShiftEmployeeId { get; set; }
        public int ShiftId { get; set; }
        public string ShiftDate { get; set; }
        public string Client { get; set; }
        public string MeetAtSiteText { get; set; }
        public string MeetingDateText { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// PrimaryShift and LinkedShift are separate flags, and nothing here stops both or neither
        /// from being true.
        /// </summary>
        public bool PrimaryShift { get; set; }
        public bool LinkedShift { get; set; }
        public int ShiftTeamSize { get; set; }
        public string ShiftTeamLeaders { get; set; }
    }

    public class PastShiftListRequest
    {
        public string ShiftDate { get; set; }
    }

    public class PastShiftListModel
    {
        /// <summary>
        /// PastShifts is null until set, like LinkedShifts.
        /// </summary>
        public List<PastShiftItem> PastShifts { get; set; }
    }

    public class PastShiftItem
    {
        public LinkedItem Shift { get; set; }
        public LinkedItem ShiftEmployee { get; set; }
        public bool Editable { get; set; }
        /// <summary>
        /// Nullable, unlike the string ShiftDate of LinkedShiftItem, so a past shift may carry no
        /// date.
        /// </summary>
        public DateTime? ShiftDate { get; set; }
        public bool Cancelled { get; set; }
        public bool Declined { get; set; }
        public bool Confirmed { get; set; }
        public string Client { get; set; }
        public string MeetAtSiteText { get; set; }
        public string MismatchingShiftStartDate { get; set; }
        public string Location { get; set; }
        public string CancelledDateTime { get; set; }
        public string CancelledText { get; set; }
    }

    public class ShiftDetailsRequest
    {
        /// <summary>
        /// An id left unset stays 0, which is sent as is.
        /// </summary>
        public int ShiftId { get; set; }
        public int ShiftEmployeeId { get; set; }
        public string DefaultDepotDate { get; set; }
        public bool LoadShiftDocumentsOnDemand { get; set; }
    }

    public class ShiftDocumentsRequest
    {
        /// <summary>
        /// Shift may be null when the request is built without it.
        /// </summary>
        public LinkedItem Shift { get; set; }
    }

    public class ShiftDocumentItemModel
    {
        public string FileName { get; set; }
        public string DocumentUrl { get; set; }
        public LinkedItem Document { get; set; }
    }
}
