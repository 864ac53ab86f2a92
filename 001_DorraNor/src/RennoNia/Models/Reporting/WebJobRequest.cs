/*
 * Wraps a single ReportRequest, which is null until assigned.
 */
namespace RennoNia.Models.Reporting
{
    public class WebJobRequest
    {
        public ReportRequest ReportRequest { get; set; }
    }
}
