/*
 * Names the shift to copy and the target date as text. One flag per part (time, site contact,
 * employees, vehicles, arrow boards, PPEs) chooses whether that part is copied.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class CloneShiftRequest
    {
        public int ShiftId { get; set; }
        public bool CloneTime { get; set; }
        public bool CloneSiteContact { get; set; }
        public bool CloneEmployees { get; set; }
        public bool CloneVehicles { get; set; }
        public bool CloneArrowBoards { get; set; }
        public bool ClonePPEs { get; set; }
        public string CloneDate { get; set; }
    }
}
