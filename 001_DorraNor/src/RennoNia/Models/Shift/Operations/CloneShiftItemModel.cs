/*
 * Describes one shift by its shift and job ids, company, shift type, location and site contact.
 * Its date and its depot and site start dates and times are all kept as strings rather than
 * DateTime values.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class CloneShiftItemModel
    {
        public int ShiftId { get; set; }
        public int JobId { get; set; }
        public string CompanyName { get; set; }
        public string ShiftType { get; set; }
        public string ShiftDate { get; set; }
        public string DepotStartDate { get; set; }
        public string DepotStartTime { get; set; }
        public string SiteStartDate { get; set; }
        public string SiteStartTime { get; set; }
        public string Location { get; set; }
        public string SiteContact { get; set; }
    }
}
