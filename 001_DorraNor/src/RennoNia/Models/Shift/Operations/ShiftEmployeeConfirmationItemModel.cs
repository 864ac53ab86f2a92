/*
 * One confirmation row per shift employee and SMS, with shift, job and employee details, the
 * message text, and send timestamps kept as text.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class ShiftEmployeeConfirmationItemModel
    {
        public int ShiftEmployeeId { get; set; }
        public int SMSId { get; set; }
        public string ShiftDate { get; set; }
        public string ShiftType { get; set; }
        public string CompanyName { get; set; }
        public int? JobId { get; set; }
        public string LocationDescription { get; set; }
        public string EmployeeName { get; set; }
        public string PhoneNumber { get; set; }
        public bool Confirmed { get; set; }
        public string SMSText { get; set; }
        public string SendDateTime { get; set; }
        public string FirstSendDateTime { get; set; }
        /// <summary>
        /// A bool here, whereas ShiftEmployeeConfirmationModel types HighlightSendDateTime as a
        /// string, so values cannot be assigned across without a conversion.
        /// </summary>
        public bool HighlightSendDateTime { get; set; }
        public bool SendByPush { get; set; }
    }
}
