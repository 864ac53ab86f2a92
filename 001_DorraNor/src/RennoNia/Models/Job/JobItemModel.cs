/*
 * One row of a job listing: a non-nullable JobId plus display strings, with FirstShiftDate held as
 * text rather than as a date.
 */
using RennoNia.Models.Shift.Operations;
using Newtonsoft.Json;

namespace RennoNia.Models.Job
{
    public class JobItemModel
    {
        public int JobId { get; set; }
        public string CompanyName { get; set; }
        public string JobStatus { get; set; }
        public string DepotName { get; set; }
        public string SupervisorName { get; set; }
        public string LocationDescription { get; set; }
        public string ProjectName { get; set; }
        public string CreatedByUserName { get; set; }
        public string FirstShiftDate { get; set; }
    }
}
