/*
 * Defines the data shapes for checklist work: requests to create, load, save, submit or delete
 * parts of a checklist, and models for its entries, sections, answers, photos and templates. A
 * ChecklistEntryModel or SaveChecklistRequest holds ChecklistSectionModel lists, each section
 * holds ChecklistAnswerModel lists, and each answer holds ChecklistAnswerPhotoModel and
 * PhraseItemModel lists, so one checklist travels as a three-level tree. The classes hold data
 * only; nothing here checks or links the ids, and every list property starts null until a caller
 * assigns it.
 */
using System.Collections.Generic;

namespace RennoNia.Models.Checklist
{
    public class ChecklistAnswerPhotoModel
    {
        /// <summary>
        /// Every id here is nullable, so a photo can be carried with only FileName set; FileSize is
        /// an int?, so it tops out at 2,147,483,647, unlike the long sizes in the core file models.
        /// </summary>
        public int? ChecklistPhotoId { get; set; }
        public int? ChecklistId { get; set; }
        public int? ChecklistSectionId { get; set; }
        public int? ChecklistAnswerId { get; set; }
        public string FileName { get; set; }
        public string AzureStorageLink { get; set; }
        public int? FileSize { get; set; }
        /// <summary>
        /// Dates and times travel as strings here and throughout this file, so parsing and format
        /// are left to the code on either side.
        /// </summary>
        public string DateTimeUploaded { get; set; }
    }

    public class ChecklistEntryModel
    {
        public int ChecklistId { get; set; }
        public int? ShiftId { get; set; }
        public int ChecklistTemplateId { get; set; }
        public string ChecklistTemplateTitle { get; set; }
        public string StartDateTime { get; set; }
        /// <summary>
        /// CreatedByEmployeeID is spelled with ID, unlike CreatedByEmployeeId in ChecklistItemModel
        /// and CreateChecklistRequest, so code copying between them must use each spelling.
        /// </summary>
        public int? CreatedByEmployeeID { get; set; }
        public string CreatedByEmployeeName { get; set; }
        public List<ChecklistSectionModel> CheckListSections { get; set; }
        public string ChecklistSubmitErrorMessage { get; set; }
    }

    public class ChecklistItemModel
    {
        public Core.LinkedItem Checklist { get; set; }
        /// <summary>
        /// ChecklistId is nullable while ChecklistTemplateId is not, so an item can name a template
        /// with no checklist id, and an unset ChecklistTemplateId reads as 0.
        /// </summary>
        public int? ChecklistId { get; set; }
        public int ChecklistTemplateId { get; set; }
        public string ChecklistTemplateTitle { get; set; }
        public int? ShiftId { get; set; }
        public string StartDateTime { get; set; }
        public string FinishDateTime { get; set; }
        public string Remarks { get; set; }
        public string ChecklistReportFileName { get; set; }
        public string ChecklistReportURL { get; set; }
        public bool HasTCEditableSections { get; set; }
        public int? CreatedByEmployeeId { get; set; }
        public string CreatedByEmployeeName { get; set; }
        public bool CreatedByMe { get; set; }
    }

    public class ChecklistQuestionAnswerModel
    {
        public int ChecklistQuestionId { get; set; }
        public int ChecklistTemplateSectionId { get; set; }
        /// <summary>
        /// ChecklistAnswerTypeID is a non-null byte here, so 0 when unset, while
        /// ChecklistAnswerModel holds a byte? ChecklistAnswerTypeId that can be null.
        /// </summary>
        public byte ChecklistAnswerTypeID { get; set; }
        public int? ChecklistAnswerId { get; set; }
        public string QuestionText { get; set; }
        public string AdditionalLabel { get; set; }
        public string DefaultValue { get; set; }
        public string Value { get; set; }
        public int? ChecklistMultiChoiceAnswerId { get; set; }
        public int? VisibleQuestionId { get; set; }
        public string VisibleAnswerValue { get; set; }
        /// <summary>
        /// MinimumValue and MaximumValue are strings here but decimal? in ChecklistAnswerModel, so
        /// moving a range between the two needs a parse that can fail on non-numeric text.
        /// </summary>
        public string MinimumValue { get; set; }
        public string MaximumValue { get; set; }
        public bool IsRequired { get; set; }
        public bool IsRangeRequired { get; set; }
        public string RangeWarning { get; set; }
        public bool AllowPhotos { get; set; }
        public short? RequiredPhotos { get; set; }
        /// <summary>
        /// The list is named AnserChoices here and AnswerChoices in ChecklistAnswerModel, so code
        /// mapping one to the other has to name both.
        /// </summary>
        public List<PhraseItemModel> AnserChoices { get; set; }
    }

    public class ChecklistSectionModel
    {
        /// <summary>
        /// ChecklistSectionId is nullable but ChecklistId and ChecklistTemplateSectionId are not,
        /// so a section can be sent without its own id yet always carries the other two, as 0 if
        /// unset.
        /// </summary>
        public int? ChecklistSectionId { get; set; }
        public int ChecklistId { get; set; }
        public int ChecklistTemplateSectionId { get; set; }
        public short? SectionNumber { get; set; }
        public string SectionText { get; set; }
        public bool AllowMultiple { get; set; }
        public short? MultiNumber { get; set; }
        /// <summary>
        /// VisibleQuestionId and VisibleAnswerValue pair a question id with an answer string, the
        /// same pair found on ChecklistAnswerModel and ChecklistQuestionAnswerModel.
        /// </summary>
        public int? VisibleQuestionId { get; set; }
        public string VisibleAnswerValue { get; set; }
        public bool EditableByTC { get; set; }
        public bool AllowMultiplePerTC { get; set; }
        public int? CreatedByEmployeeID { get; set; }
        public List<ChecklistAnswerModel> Answers { get; set; }
    }

    public class ChecklistAnswerModel
    {
        public int? ChecklistAnswerId { get; set; }
        public int? ChecklistSectionId { get; set; }
        /// <summary>
        /// An answer can be held as text, as a ChecklistMultiChoiceAnswerId, as raw bytes, as a
        /// SignaturePoints string or as a drawing URL; the model itself does not tie any of these
        /// to ChecklistAnswerTypeId.
        /// </summary>
        public string Answer { get; set; }
        public int? ChecklistMultiChoiceAnswerId { get; set; }
        public byte[] AnswerBinary { get; set; }
        public string SignaturePoints { get; set; }
        public short? SortOrder { get; set; }
        public string DrawingStorageUrl { get; set; }

        // Question Details
        public int? ChecklistTemplateSectionId { get; set; }
        /// <summary>
        /// The fields from here on copy the question definition into each answer, so an answer
        /// carries its question's text, limits and photo rules alongside the reply.
        /// </summary>
        public int ChecklistQuestionId { get; set; }
        public Core.LinkedItem ChecklistQuestion { get; set; }
        public string QuestionText { get; set; }
        public string AdditionalLabel { get; set; }
        public byte? TextLines { get; set; }
        public byte? ChecklistAnswerTypeId { get; set; }
        public int? ChecklistMultiChoiceId { get; set; }
        public int? VisibleQuestionId { get; set; }
        public string VisibleAnswerValue { get; set; }
        public bool IsRequired { get; set; }
        public bool IsRangeRequired { get; set; }
        /// <summary>
        /// Both bounds are decimal?, so either side of the range can be left null.
        /// </summary>
        public decimal? MinimumValue { get; set; }
        public decimal? MaximumValue { get; set; }
        public string RangeWarning { get; set; }
        public bool AllowDecimal { get; set; }
        public bool AllowPhotos { get; set; }
        public bool AllowChecklistCameraRoll { get; set; }
        public short? RequiredPhotos { get; set; }
        public string DefaultValue { get; set; }
        public string QuestionDrawingStorageUrl { get; set; }
        public string DrawingColor { get; set; }
        public string DocumentFileName { get; set; }
        public List<ChecklistAnswerPhotoModel> Photos { get; set; }
        public List<PhraseItemModel> AnswerChoices { get; set; }
    }

    public class ChecklistEntryRequest
    {
        public int ChecklistId { get; set; }
    }

    public class ChecklistTemplateItem
    {
        public Core.LinkedItem ChecklistTemplate { get; set; }
        public string FormattedChecklistTemplateTitle { get; set; }
        public bool RequiredWithDocket { get; set; }
        public bool RequiredForDriver { get; set; }
    }

    /// <summary>
    /// CheckListId is non-null but ChecklistPhotoId is nullable, so a request can name the photo by
    /// FileName alone with no photo id.
    /// </summary>
    public class DeleteChecklistPhotoRequest
    {
        public int CheckListId { get; set; }
        public int? ChecklistPhotoId { get; set; }
        public string FileName { get; set; }
    }

    public class DeleteChecklistSectionRequest
    {
        public int ChecklistSectionId { get; set; }
    }

    public class GeneralChecklistRequest
    {
        public int EmployeeId { get; set; }
        public string CurrentDate { get; set; }
    }

    public class GeneralChecklistModel
    {
        public List<PhraseItemModel> Depots { get; set; }
        public List<PhraseItemModel> ChecklistTemplates { get; set; }
        public List<ChecklistItemModel> ChecklistItems { get; set; }
        /// <summary>
        /// EmployeeActiveShifts is a plain int count, 0 when unset, next to three lists that stay
        /// null until assigned.
        /// </summary>
        public int EmployeeActiveShifts { get; set; }
    }

    public class SubmitChecklistRequest
    {
        public int ChecklistId { get; set; }
        public string FinishDateTime { get; set; }
        /// <summary>
        /// Latitude and Longitude are decimal?, so a submit can leave location out; Address is free
        /// text beside them.
        /// </summary>
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string Address { get; set; }
    }

    public class SaveChecklistRequest
    {
        public int ChecklistId { get; set; }
        public List<ChecklistSectionModel> CheckListSections { get; set; }
    }

    public class CreateChecklistRequest
    {
        /// <summary>
        /// ShiftId and DepotId are both nullable, so a request can leave out the shift; DepotId is
        /// a byte?, so an id above 255 can't be carried.
        /// </summary>
        public int? ShiftId { get; set; }
        public byte? DepotId { get; set; }
        public int ChecklistTemplateId { get; set; }
        public string ChecklistTemplateTitle { get; set; }
        public string StartDateTime { get; set; }
        public int? CreatedByEmployeeId { get; set; }
    }
    public class DrawingImageRequest
    {
        public string FileName { get; set; }
        /// <summary>
        /// The initialiser gives the same false a bool has by default, so a request that omits
        /// AnswerImage reads as false.
        /// </summary>
        public bool AnswerImage { get; set; } = false;
    }
}
