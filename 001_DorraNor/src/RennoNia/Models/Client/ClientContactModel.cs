/*
 * Holds one client contact: nullable ContactId, ClientId and HTCContactId, name, phone and email
 * strings, an Active flag and a ContactRole string.
 */
namespace RennoNia.Models.Client
{
    public class ClientContactModel
    {
        public int? ContactId { get; set; }
        public int? ClientId { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
        public bool Active { get; set; }
        public string ContactRole { get; set; }
        public int? HTCContactId { get; set; }
    }
}
