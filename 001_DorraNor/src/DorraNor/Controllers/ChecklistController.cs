/*
 * Client-side wrappers for the "Checklist" server controller. Each public method sends its request
 * under an action name identical to the method name, using the API URL stored in settings. It
 * hands the reply to the caller's callback as a GenericScriptResult plus a string. Photo and
 * answer-drawing uploads go through the file-upload path. Every other method uses the plain
 * callback call, including the document downloads and the drawing fetch, which yield raw byte
 * arrays.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using DorraNor.ApplicationModule;
using RennoNia.Models;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;

using RennoNia.Models.Document;

namespace DorraNor.Controllers
{
    public class ChecklistController : BaseController
    {
        /// <summary>
        /// The name passed to the base class becomes the controller segment of every request this
        /// class makes.
        /// </summary>
        public ChecklistController(IApplicationContext applicationContext) : base("Checklist", applicationContext)
        {

        }

        public void CreateShiftCheckList(
            CreateChecklistRequest request,
            Action<GenericScriptResult<ChecklistItemModel>, string> callback)
        {
            ExecuteAPIAction("CreateShiftCheckList", request, callback);
        }

        public void GetChecklist(
			ChecklistEntryRequest request,
			Action<GenericScriptResult<ChecklistEntryModel>, string> callback)
		{
			ExecuteAPIAction("GetChecklist", request, callback);
		}


        public void SaveCheckList(
            SaveChecklistRequest request,
            Action<GenericScriptResult<ChecklistEntryModel>, string> callback)
        {
            ExecuteAPIAction("SaveCheckList", request, callback);
        }

        public void SubmitCheckList(
			SubmitChecklistRequest request,
			Action<GenericScriptResult<bool>, string> callback)
		{
			ExecuteAPIAction("SubmitCheckList", request, callback);
		}

        public void UploadChecklistPhoto(
            FileUploadRequest request,
            Action<GenericScriptResult<FileUploadResult>, string> callback)
        {
            // Uses the file variant, so the FileUploadRequest goes out as an upload rather than as
            // an ordinary request object.
            ExecuteFileAPIAction( "UploadChecklistPhoto", request, callback);
        }

		public void DeleteChecklistSection(
			DeleteChecklistSectionRequest request,
			Action<GenericScriptResult<bool>, string> callback)
		{
			ExecuteAPIAction("DeleteChecklistSection", request, callback);
		}

        /// <summary>
        /// Photo removal reports a FileDeleteResult, whereas section and whole-checklist deletion
        /// report only a bool.
        /// </summary>
        public void DeleteChecklistPhoto(
            DeleteChecklistPhotoRequest request,
            Action<GenericScriptResult<FileDeleteResult>, string> callback)
        {
            ExecuteAPIAction("DeleteChecklistPhoto", request, callback);
        }

        /// <summary>
        /// The checklist to remove is identified by a LinkedItem rather than by a dedicated request
        /// type.
        /// </summary>
        public void DeleteChecklist(
            LinkedItem request,
            Action<GenericScriptResult<bool>, string> callback)
        {
            ExecuteAPIAction("DeleteChecklist", request, callback);
        }

        public void GeneralChecklistModel(
            GeneralChecklistRequest request,
            Action<GenericScriptResult<GeneralChecklistModel>, string> callback)
        {
            ExecuteAPIAction("GeneralChecklistModel", request, callback);
        }

        public void GeneralChecklistItems(
            Action<GenericScriptResult<List<ChecklistItemModel>>, string> callback)
        {
            // No filter is sent: the request argument is null, so nothing in the call narrows
            // which items come back.
            ExecuteAPIAction("GeneralChecklistItems", null, callback);
        }

        public void GeneralChecklistTemplates(
			LinkedItem request,
			Action<GenericScriptResult<List<PhraseItemModel>>, string> callback)
		{
			ExecuteAPIAction("GeneralChecklistTemplates", request, callback);
		}

        public void GetChecklistDrawingImage(
			DrawingImageRequest request,
			Action<GenericScriptResult<Byte[]>, string> callback)
		{
			// The drawing arrives as a byte array inside the result; turning it into an image is
			// left to the caller.
			ExecuteAPIAction("GetChecklistDrawingImage", request, callback);
		}

		public void UploadChecklistAnswerDrawingImage(
			FileUploadRequest request,
			Action<GenericScriptResult<FileUploadResult>, string> callback)
		{
			// Answer drawings are uploaded the same way as photos, through the file-upload path.
			ExecuteFileAPIAction("UploadChecklistAnswerDrawingImage", request, callback);
		}

        public void DownloadChecklistDocument(
			DownloadDocumentRequest request,
			Action<GenericScriptResult<byte[]>, string> callback)
        {
            ExecuteAPIAction("DownloadChecklistDocument", request, callback);
        }

        public void DownloadChecklistQuestionDocument(
            DownloadDocumentRequest request,
            Action<GenericScriptResult<byte[]>, string> callback)
        {
            ExecuteAPIAction("DownloadChecklistQuestionDocument", request, callback);
        }
    }
}
