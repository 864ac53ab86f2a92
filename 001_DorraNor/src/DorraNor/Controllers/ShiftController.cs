/*
 * Maps shift-related calls onto server actions under the "Shift" controller name. Each method
 * passes a fixed action string, its request object and the caller's callback to the base
 * ExecuteAPIAction, typed to the GenericScriptResult that action returns. GetApiUrl also passes
 * Configuration.baseUrl first. The methods hold no state and return nothing, so results arrive
 * only through the callback, whose second argument is a string.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using DorraNor.ApplicationModule;
using RennoNia.Models;
using RennoNia.Models.Shift;
using RennoNia.Models.Core;
using RennoNia.Models.Document;
using RennoNia.Models.Shift.Docket;
using RennoNia.Models.Checklist;
using RennoNia.Models.User;

namespace DorraNor.Controllers
{
    public class ShiftController : BaseController
    {
        public ShiftController(IApplicationContext applicationContext) : base("Shift", applicationContext)
        {
        }

        public void GetApiUrl(APIUrlRequest request, Action<GenericScriptResult<APIUrlResponse>, string> callback)
        {
            // This is the only method here that passes Configuration.baseUrl as an extra first
            // argument, which selects a different ExecuteAPIAction overload from the other
            // actions.
            ExecuteAPIAction<GenericScriptResult<APIUrlResponse>>(Configuration.baseUrl, "GetApiUrl", request, callback);
        }

        public void GetShifts(ShiftEmployeeRequest request, Action<GenericScriptResult<List<ShiftEmployeeModel>>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<List<ShiftEmployeeModel>>>("GetShifts", request, callback);
        }

        public void GetLinkedShiftList(LinkedShiftListRequest request, Action<GenericScriptResult<LinkedShiftListModel>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<LinkedShiftListModel>>("GetLinkedShiftList", request, callback);
        }

        public void PastShiftList(PastShiftListRequest request, Action<GenericScriptResult<PastShiftListModel>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<PastShiftListModel>>("PastShiftList", request, callback);
        }

        /// <summary>
        /// Confirm and decline take the same ShiftEmployeeConfirmationRequest and differ only in
        /// the action string, so swapping the strings would send each call to the other action
        /// without any compile error.
        /// </summary>
        public void ConfirmShiftEmployee(ShiftEmployeeConfirmationRequest request, Action<GenericScriptResult<bool>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<bool>>("ConfirmShiftEmployee", request, callback);
        }

        public void DeclineShiftEmployee(ShiftEmployeeConfirmationRequest request, Action<GenericScriptResult<bool>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<bool>>("DeclineShiftEmployee", request, callback);
        }

        public void ShiftDetails(ShiftDetailsRequest request, Action<GenericScriptResult<ShiftDetailsModel>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<ShiftDetailsModel>>("ShiftDetails", request, callback);
        }

        /// <summary>
        /// Activate and deactivate take the same ShiftPermitRequest and both return a bool result,
        /// so the action name alone decides which server operation runs.
        /// </summary>
        public void ActivateShiftPermit(ShiftPermitRequest request, Action<GenericScriptResult<bool>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<bool>>("ActivateShiftPermit", request, callback);
        }

        public void DeactivateShiftPermit(ShiftPermitRequest request, Action<GenericScriptResult<bool>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<bool>>("DeactivateShiftPermit", request, callback);
        }

        /// <summary>
        /// Creating and fetching a docket use the same ShiftDocketRequest and the same
        /// ShiftDocketModel result type, and differ only in the action name.
        /// </summary>
        public void CreateShiftAndEmployeeDocket(ShiftDocketRequest request, Action<GenericScriptResult<ShiftDocketModel>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<ShiftDocketModel>>("CreateShiftAndEmployeeDocket", request, callback);
        }

        public void GetShiftDocket(ShiftDocketRequest request, Action<GenericScriptResult<ShiftDocketModel>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<ShiftDocketModel>>("GetShiftDocket", request, callback);
        }

        /// <summary>
        /// The docket model itself is the request, so a model returned by GetShiftDocket or
        /// CreateShiftAndEmployeeDocket can be posted back directly. The response type is
        /// ShiftDocketSaveResponse, not the model.
        /// </summary>
        public void SaveShiftDocket(ShiftDocketModel request, Action<GenericScriptResult<ShiftDocketSaveResponse>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<ShiftDocketSaveResponse>>("SaveShiftDocket", request, callback);
        }

        public void ApproveShiftDocket(ShiftDocketApprovalRequest request, Action<GenericScriptResult<bool>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<bool>>("ApproveShiftDocket", request, callback);
        }

        /// <summary>
        /// This takes a LinkedItem rather than a dedicated request type, as
        /// TakeOverLinkedShiftDocket does.
        /// </summary>
        public void ChecklistItems(LinkedItem request, Action<GenericScriptResult<List<ChecklistItemModel>>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<List<ChecklistItemModel>>>("ChecklistItems", request, callback);
        }

        public void ShiftDocuments(ShiftDocumentsRequest request, Action<GenericScriptResult<List<ShiftDocumentItemModel>>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<List<ShiftDocumentItemModel>>>("ShiftDocuments", request, callback);
        }

        public void TakeOverLinkedShiftDocket(LinkedItem request, Action<GenericScriptResult<TakeOverShiftDocketResponse>, string> callback)
        {
            ExecuteAPIAction<GenericScriptResult<TakeOverShiftDocketResponse>>("TakeOverLinkedShiftDocket", request, callback);
        }

        public void DownloadShiftDocument(DownloadDocumentRequest request, Action<GenericScriptResult<byte[]>, string> callback)
        {
            // The document content comes back as a byte array inside the result's generic payload,
            // as typed by this call.
            ExecuteAPIAction<GenericScriptResult<byte[]>>("DownloadShiftDocument", request, callback);
        }
    }
}
