/*
 * Plain data shapes for an employee's SMS messages, with no behaviour of their own.
 */
using System;
using System.Collections.Generic;

namespace RennoNia.Models.SMS
{
    public class EmployeeSMSRequest
    {
        public int EmployeeId { get; set; }
    }

    public class EmployeeSMSModel
    {
        /// <summary>
        /// SMSes has no initializer, so it is null until set.
        /// </summary>
        public List<SMSItem> SMSes { get; set; }
    }

    public class SMSItem
    {
        public int SMSId { get; set; }
        /// <summary>
        /// SendDateTime is nullable, so an item may carry no send time.
        /// </summary>
        public DateTime? SendDateTime { get; set; }
        public string MessageType { get; set; }
        public string SMS { get; set; }
        public bool Acknowledged { get; set; }
    }

    public class AcknowledgeSMSRequest
    {
        public int SMSId { get; set; }
    }

    public class AcknowledgeSMSResponse
    {
        public bool Acknowledged { get; set; }
        public string Message { get; set; }
    }
}
