/*
 * Shows one shift employee's confirmation state: the shift employee reference, the shift's date,
 * type, company, optional job id and location, the employee's name and phone, a Confirmed flag,
 * and the related messages as SMSItem entries.
 */
using System.Collections.Generic;
using RennoNia.Models.Core;
using RennoNia.Models.SMS.Operations;

namespace RennoNia.Models.Shift.Operations
{
    public class ShiftEmployeeConfirmationDetailsModel
    {
        public LinkedItem ShiftEmployee { get; set; }
        public string ShiftDate { get; set; }
        public string ShiftType { get; set; }
        public string CompanyName { get; set; }
        public int? JobId { get; set; }
        public string LocationDescription { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeePhone { get; set; }
        public bool Confirmed { get; set; }
        public List<SMSItem> SMSMessages { get; set; }
    }
}
