/*
 * References a record by nullable Id, with Name, Entity and Signature strings.
 */
namespace RennoNia.Models.Core
{
    public class LinkedItem
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Entity { get; set; }
        public string Signature { get; set; }
    }
}
