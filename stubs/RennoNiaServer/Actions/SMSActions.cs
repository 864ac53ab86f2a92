// Stands in for the web API's SMS controller (the app's SMSController): the messages sent to the
// signed-in employee and their acknowledgement, from seed section "SMS" in Data/sms.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RennoNia.Models.SMS;

namespace RennoNiaServer
{
    /// <summary>
    /// A message as sent: DayOffset days from today at Time (HH:mm).
    /// </summary>
    public class SMSRecord
    {
        public int SMSId { get; set; }
        public int EmployeeId { get; set; }
        public int DayOffset { get; set; }
        public string Time { get; set; }
        public string MessageType { get; set; }
        public string SMS { get; set; }
        public bool Acknowledged { get; set; }
    }

    public class SMSActions : Actions
    {
        protected override void Register()
        {
            Post<EmployeeSMSRequest>("SMS", "GetEmployeeSMSes", (ctx, request) =>
            {
                if (request?.EmployeeId != ctx.EmployeeId)
                {
                    return Fail("Invalid Employee.");
                }
                var smses = ctx.Data<List<SMSRecord>>("SMS").Where(s => s.EmployeeId == ctx.EmployeeId).Select(s => new SMSItem
                {
                    SMSId = s.SMSId,
                    SendDateTime = DateTime.Today.AddDays(s.DayOffset).Add(TimeSpan.ParseExact(s.Time, @"hh\:mm", CultureInfo.InvariantCulture)),
                    MessageType = s.MessageType,
                    SMS = s.SMS,
                    Acknowledged = s.Acknowledged
                });
                return Ok(new EmployeeSMSModel { SMSes = smses.OrderByDescending(s => s.SendDateTime).ToList() });
            });

            Post<AcknowledgeSMSRequest>("SMS", "AcknowledgeSMS", (ctx, request) =>
            {
                var sms = ctx.Data<List<SMSRecord>>("SMS").FirstOrDefault(s => s.SMSId == request?.SMSId && s.EmployeeId == ctx.EmployeeId);
                if (sms == null)
                {
                    return Fail("Invalid message.");
                }
                if (sms.Acknowledged)
                {
                    return Ok(new AcknowledgeSMSResponse { Acknowledged = true, Message = "Message already acknowledged." });
                }
                sms.Acknowledged = true;
                return Ok(new AcknowledgeSMSResponse { Acknowledged = true, Message = "Message acknowledged." });
            });
        }
    }
}
