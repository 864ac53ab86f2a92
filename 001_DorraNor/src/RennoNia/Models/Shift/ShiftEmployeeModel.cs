using System.Collections.Generic;

namespace RennoNia.Models.Shift
{
    /// <summary>
    /// One employee's place on a shift, as the shift list and shift details send it.
    /// </summary>
    public class ShiftEmployeeModel
    {
        public int ShiftEmployeeID { get; set; }
        public int ShiftID { get; set; }
        public string EmployeeName { get; set; }
        public bool Supervisor { get; set; }
        public bool TeamLeader { get; set; }
        public bool MeetAtSite { get; set; }
        public string SMSComments { get; set; }
        public string DepotStartDate { get; set; }
        public string StartDepotTimeText { get; set; }
        public string SiteStartDate { get; set; }
        public string StartSiteTimeText { get; set; }
        public string WorkType { get; set; }
        public string PersonalProtectionEquipments { get; set; }

        /// <summary>
        /// The shift list's part: the shift (date text as SiteStartDate), its site finish time
        /// and the employee's answer; Acknowledged once the employee has seen a new or cancelled shift.
        /// </summary>
        public string ShiftDate { get; set; }
        public string Client { get; set; }
        public string Location { get; set; }
        public string FinishSiteTimeText { get; set; }
        public bool Cancelled { get; set; }
        public bool Confirmed { get; set; }
        public bool Declined { get; set; }
        public bool Acknowledged { get; set; }
        public bool HasLinkedShifts { get; set; }

        /// <summary>
        /// The crew list's part of shift details.
        /// </summary>
        public string MeetAtSiteText { get; set; }
        public string PhoneNumber { get; set; }
        public bool HidePhoneNumber { get; set; }
        public string License { get; set; }
    }
}
