/*
 * Client-side wrappers for the "Employee" server controller, covering leave records, the document
 * wallet and work times. Every method forwards its request under an action name equal to the
 * method name, using the API URL from settings. Each reports back through the caller's callback.
 */
using System;
using System.Collections.Generic;
using DorraNor.ApplicationModule;
using RennoNia.Models;
using RennoNia.Models.Core;
using RennoNia.Models.Document;
using RennoNia.Models.Employee;

namespace DorraNor.Controllers
{
    public class EmployeeController : BaseController
    {
        public EmployeeController(IApplicationContext applicationContext) : base("Employee", applicationContext)
        {
        }

        /// <summary>
        /// Loads the data for a single leave entry, which is identified by the LinkedItem.
        /// </summary>
        public void EmployeeLeaveEntryModel(
            LinkedItem request,
            Action<GenericScriptResult<EmployeeLeaveEntryModel>, string> callback)
        {

            ExecuteAPIAction("EmployeeLeaveEntryModel", request, callback);
        }

        /// <summary>
        /// Returns a list of leave items, while SaveEmployeeLeave and DeleteEmployeeLeave below
        /// report back only a bool.
        /// </summary>
        public void EmployeeLeaveItems(
            LinkedItem request,
            Action<GenericScriptResult<List<EmployeeLeaveItem>>, string> callback)
        {

            ExecuteAPIAction("EmployeeLeaveItems", request, callback);
        }

        public void SaveEmployeeLeave(
            EmployeeLeaveRequest request,
            Action<GenericScriptResult<bool>, string> callback)
        {

            // Saving sends a full EmployeeLeaveRequest, unlike the lookups and the delete, which
            // pass only a LinkedItem.
            ExecuteAPIAction("SaveEmployeeLeave", request, callback);
        }

        public void DeleteEmployeeLeave(
            LinkedItem request,
            Action<GenericScriptResult<bool>, string> callback)
        {

            ExecuteAPIAction("DeleteEmployeeLeave", request, callback);
        }

        public void EmployeeDocumentWallet(
            Action<GenericScriptResult<EmployeeDocumentWalletModel>, string> callback)
        {

            // Sends a null request, so nothing in the call narrows which wallet is returned.
            ExecuteAPIAction("EmployeeDocumentWallet", null, callback);
        }

        public void DownloadEmployeeWalletDocument(
            DownloadDocumentRequest request,
            Action<GenericScriptResult<byte[]>, string> callback
        )
        {
            // The document contents come back as a raw byte array inside the result.
            ExecuteAPIAction("DownloadEmployeeWalletDocument", request, callback);
        }

        public void EmployeeWorkTimes(
            EmployeeWorkTimeRequest request,
            Action<GenericScriptResult<EmployeeWorkTimeModel>, string> callback)
        {

            ExecuteAPIAction("EmployeeWorkTimes", request, callback);
        }
    }
}
