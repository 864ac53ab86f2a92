/*
 * Links a driver shift employee id to a checklist template id and a display name.
 */
namespace RennoNia.Models.Shift.Docket
{
    public class DriverChecklistItem
    {
        public int DriverShiftEmployeeId { get; set; }
        public int ChecklistTemplateId { get; set; }
        public string FormattedDriverChecklistTemplateName { get; set; }
    }
}
