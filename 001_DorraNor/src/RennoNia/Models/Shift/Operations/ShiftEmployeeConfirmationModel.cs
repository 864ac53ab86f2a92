/*
 * Full confirmation record for one shift employee: a nullable EmployeeId, the SMS id and message
 * type, shift and job details, the text sent, send timestamps as text, sent and push flags, and a
 * send result string.
 */
using System.Collections.Generic;
using RennoNia.Models.SMS;

namespace RennoNia.Models.Shift.Operations
{
    public class ShiftEmployeeConfirmationModel
    {
        public int ShiftEmployeeId { get; set; }
        public int? EmployeeId { get; set; }
        public int SMSId { get; set; }
        public string MessageType { get; set; }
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
        /// Typed as a string, unlike the bool of the same name in
        /// ShiftEmployeeConfirmationItemModel.
        /// </summary>
        public string HighlightSendDateTime { get; set; }
        public bool Sent { get; set; }
        public bool SendByPush { get; set; }
        public string SendResult { get; set; }
        /// <summary>
        /// Reply entries come from RennoNia.Models.SMS, not the SMS operations namespace used by
        /// the details model.
        /// </summary>
        public List<SMSReplyModel> SMSReplies { get; set; }
    }
}
