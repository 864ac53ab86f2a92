/*
 * Display entry for a role: its type, full name and abbreviation, all as text.
 */
namespace RennoNia.Models.Shift
{
    public class ShiftRoleDisplayItem
    {
        public string RoleType { get; set; }
        public string Name { get; set; }
        public string Abbreviation { get; set; }
    }
}
