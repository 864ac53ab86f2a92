/*
 * Names a record id, a user name and a report type id as plain values.
 */
namespace RennoNia.Models.Reporting
{
    public class ReportRequest
    {
        public int RecordId { get; set; }
        public string UserName { get; set; }
        public int ReportTypeId { get; set; }
    }
}
