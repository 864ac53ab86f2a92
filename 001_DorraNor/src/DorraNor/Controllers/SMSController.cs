/*
 * Wraps two SMS server actions under the "SMS" controller name. Each method hands a fixed action
 * string, its request and the caller's callback to the base ExecuteAPIAction. The result is typed
 * to that action's GenericScriptResult shape and arrives only through the callback.
 */
using System;
using Newtonsoft.Json.Linq;
using DorraNor.ApplicationModule;
using RennoNia.Models;
using RennoNia.Models.SMS;

namespace DorraNor.Controllers
{
    public class SMSController : BaseController
    {
        public SMSController(IApplicationContext applicationContext) : base("SMS", applicationContext)
        {
        }

        public void GetEmployeeSMSes(EmployeeSMSRequest request, Action<GenericScriptResult<EmployeeSMSModel>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<EmployeeSMSModel>>("GetEmployeeSMSes", request, callback);
        }

        public void AcknowledgeSMS(AcknowledgeSMSRequest request, Action<GenericScriptResult<AcknowledgeSMSResponse>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<AcknowledgeSMSResponse>>("AcknowledgeSMS", request, callback);
        }
    }
}
