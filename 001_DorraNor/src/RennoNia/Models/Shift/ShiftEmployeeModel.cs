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
    }
}
