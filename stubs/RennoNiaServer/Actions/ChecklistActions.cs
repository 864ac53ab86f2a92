// Stands in for the web API's Checklist controller for answering a checklist (the app's
// ChecklistController as the checklist page calls it): a checklist built from its template's
// sections and questions with the saved answers, saving and submitting it, deleting a section, and
// the files of photos, drawings and question documents (seed section "Checklists" in
// Data/checklists.json; the questions' pictures and documents in Data/Files). Uploaded files are
// kept by name; the URLs handed out name them under {companyUrl}/ChecklistFiles/, where the server
// serves them (StoredFile). A checklist's crew-editable flag comes from its template here, and
// its report (Report, for the depot and the shift checklists alike) from its saved answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using RennoNia.Models;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;
using RennoNia.Models.Document;
using RennoNia.Models.Enums;
using RennoNia.Models.Extensions;

namespace RennoNiaServer
{
    public class ChecklistData
    {
        public List<ChecklistTemplate> Templates { get; set; } = new List<ChecklistTemplate>();
        public List<StoredChecklist> Checklists { get; set; } = new List<StoredChecklist>();
        public Dictionary<string, byte[]> AnswerFiles { get; set; } = new Dictionary<string, byte[]>();
        public int NextSectionId { get; set; } = 5101;
        public int NextAnswerId { get; set; } = 51001;
        public int NextPhotoId { get; set; } = 1;
    }

    public class ChecklistTemplate
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public List<TemplateSection> Sections { get; set; } = new List<TemplateSection>();
    }

    /// <summary>
    /// A section of a template; its questions carry the question details of ChecklistAnswerModel
    /// (QuestionDrawingFileName names the question's picture in Data/Files).
    /// </summary>
    public class TemplateSection
    {
        public int ChecklistTemplateSectionId { get; set; }
        public string SectionText { get; set; }
        public bool AllowMultiple { get; set; }
        public int? VisibleQuestionId { get; set; }
        public string VisibleAnswerValue { get; set; }
        public bool EditableByTC { get; set; }
        public bool AllowMultiplePerTC { get; set; }
        public List<TemplateQuestion> Questions { get; set; } = new List<TemplateQuestion>();
    }

    public class TemplateQuestion : ChecklistAnswerModel
    {
        public string QuestionDrawingFileName { get; set; }
    }

    /// <summary>
    /// A checklist; its shift, template, creator, start (DayOffset from today and StartTime,
    /// HH:mm) and submission come from the list that started it, the seed gives only the saved Sections. Null
    /// Sections: never saved, so every template section is still unsaved.
    /// </summary>
    public class StoredChecklist
    {
        public int ChecklistId { get; set; }
        public int? ShiftId { get; set; }
        public int ChecklistTemplateId { get; set; }
        public int DayOffset { get; set; }
        public string StartTime { get; set; }
        public int? CreatedByEmployeeID { get; set; }
        public string CreatedByEmployeeName { get; set; }
        public string FinishDateTime { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string Address { get; set; }
        public List<StoredSection> Sections { get; set; }
    }

    public class StoredSection
    {
        public int? ChecklistSectionId { get; set; }
        public int ChecklistTemplateSectionId { get; set; }
        public short? MultiNumber { get; set; }
        public int? CreatedByEmployeeID { get; set; }
        public List<StoredAnswer> Answers { get; set; } = new List<StoredAnswer>();
    }

    public class StoredAnswer
    {
        public int? ChecklistAnswerId { get; set; }
        public int ChecklistQuestionId { get; set; }
        public string Answer { get; set; }
        public int? ChecklistMultiChoiceAnswerId { get; set; }
        public List<int> SelectedChoiceIds { get; set; } = new List<int>();
        public byte[] AnswerBinary { get; set; }
        public string SignaturePoints { get; set; }
        public string DrawingStorageUrl { get; set; }
        public List<ChecklistAnswerPhotoModel> Photos { get; set; } = new List<ChecklistAnswerPhotoModel>();
    }

    public class ChecklistActions : Actions
    {
        protected override void Register()
        {
            Post<ChecklistEntryRequest>("Checklist", "GetChecklist", (ctx, request) =>
            {
                var data = Data(ctx);
                var checklist = Find(ctx, data, request?.ChecklistId);
                return checklist == null ? Fail("Checklist not found.") : Ok(Entry(ctx, data, checklist));
            });
            Post<SaveChecklistRequest>("Checklist", "SaveCheckList", (ctx, request) =>
            {
                var data = Data(ctx);
                var checklist = Find(ctx, data, request?.ChecklistId);
                if (checklist == null)
                {
                    return Fail("Checklist not found.");
                }
                if (checklist.FinishDateTime != null)
                {
                    return Fail("The checklist has been submitted and can no longer be changed.");
                }
                var sections = checklist.Sections ?? Template(data, checklist).Sections.Select(t => new StoredSection { ChecklistTemplateSectionId = t.ChecklistTemplateSectionId, CreatedByEmployeeID = checklist.CreatedByEmployeeID }).ToList();
                foreach (var model in request.CheckListSections ?? new List<ChecklistSectionModel>())
                {
                    // A new section takes the place of the unsaved one of its template section
                    // and number, if there is one.
                    var section = model.ChecklistSectionId.HasValue
                        ? sections.FirstOrDefault(s => s.ChecklistSectionId == model.ChecklistSectionId)
                        : sections.FirstOrDefault(s => s.ChecklistSectionId == null && s.ChecklistTemplateSectionId == model.ChecklistTemplateSectionId && s.MultiNumber == model.MultiNumber);
                    if (model.ChecklistSectionId.HasValue && section == null)
                    {
                        return Fail("Checklist section not found.");
                    }
                    if (section == null)
                    {
                        sections.Add(section = new StoredSection { ChecklistTemplateSectionId = model.ChecklistTemplateSectionId });
                    }
                    section.ChecklistSectionId ??= data.NextSectionId++;
                    section.MultiNumber = model.MultiNumber;
                    section.CreatedByEmployeeID = model.CreatedByEmployeeID ?? ctx.EmployeeId;
                    section.Answers = (model.Answers ?? new List<ChecklistAnswerModel>()).Select(a => Store(data, checklist, section, a)).ToList();
                }
                var order = Template(data, checklist).Sections.Select(t => t.ChecklistTemplateSectionId).ToList();
                checklist.Sections = sections.OrderBy(s => order.IndexOf(s.ChecklistTemplateSectionId)).ThenBy(s => s.MultiNumber ?? 0).ToList();
                return Ok(Entry(ctx, data, checklist));
            });
            Post<SubmitChecklistRequest>("Checklist", "SubmitCheckList", (ctx, request) =>
            {
                var checklist = Find(ctx, Data(ctx), request?.ChecklistId);
                if (checklist == null)
                {
                    return Fail("Checklist not found.");
                }
                if (checklist.FinishDateTime != null)
                {
                    return Fail("The checklist has already been submitted.");
                }
                if (string.IsNullOrEmpty(request.FinishDateTime))
                {
                    return Fail("Finish date and time are required.");
                }
                checklist.FinishDateTime = request.FinishDateTime;
                foreach (var listed in ShiftDetailsActions.Checklists(ctx).Where(c => c.ChecklistId == checklist.ChecklistId))
                {
                    listed.FinishDateTime = request.FinishDateTime;
                }
                foreach (var listed in GeneralChecklistActions.Data(ctx).Checklists.Where(c => c.ChecklistId == checklist.ChecklistId))
                {
                    listed.FinishDateTime = request.FinishDateTime;
                }
                checklist.Latitude = request.Latitude;
                checklist.Longitude = request.Longitude;
                checklist.Address = request.Address;
                return Ok(true);
            });
            Post<DeleteChecklistSectionRequest>("Checklist", "DeleteChecklistSection", (ctx, request) =>
            {
                var checklist = Data(ctx).Checklists.FirstOrDefault(c => c.Sections != null && c.Sections.Any(s => s.ChecklistSectionId == request?.ChecklistSectionId));
                if (checklist == null)
                {
                    return Fail("Checklist section not found.");
                }
                var section = checklist.Sections.First(s => s.ChecklistSectionId == request.ChecklistSectionId);
                var copies = checklist.Sections.Where(s => s.ChecklistTemplateSectionId == section.ChecklistTemplateSectionId).ToList();
                if (checklist.FinishDateTime != null || copies.Count < 2)
                {
                    return Fail(checklist.FinishDateTime != null ? "The checklist has been submitted and can no longer be changed." : "The last copy of a section cannot be deleted.");
                }
                checklist.Sections.Remove(section);
                copies.Remove(section);
                // The copies left are numbered again from 1; a single one has no number.
                for (var i = 0; i < copies.Count; i++)
                {
                    copies[i].MultiNumber = copies.Count > 1 ? (short?)(i + 1) : null;
                }
                return Ok(true);
            });
            Upload("Checklist", "UploadChecklistPhoto", (ctx, request) =>
            {
                string checklistId = null;
                if (request.Parameters?.TryGetValue("ChecklistId", out checklistId) != true || !Data(ctx).Checklists.Any(c => c.ChecklistId.ToString() == checklistId))
                {
                    return Fail("Checklist not found.");
                }
                return Ok(Keep(ctx, request));
            });
            Upload("Checklist", "UploadChecklistAnswerDrawingImage", (ctx, request) => Ok(Keep(ctx, request)));
            Post<DeleteChecklistPhotoRequest>("Checklist", "DeleteChecklistPhoto", (ctx, request) =>
            {
                var data = Data(ctx);
                var checklist = data.Checklists.FirstOrDefault(c => c.ChecklistId == request?.CheckListId);
                if (checklist == null || string.IsNullOrEmpty(request.FileName) || !data.AnswerFiles.Remove(request.FileName))
                {
                    return Fail("Photo not found.");
                }
                foreach (var answer in (checklist.Sections ?? new List<StoredSection>()).SelectMany(s => s.Answers))
                {
                    answer.Photos.RemoveAll(p => p.FileName == request.FileName);
                }
                return Ok(new FileDeleteResult { Deleted = true });
            });
            Post<DrawingImageRequest>("Checklist", "GetChecklistDrawingImage", (ctx, request) =>
            {
                if (request?.AnswerImage == false)
                {
                    return Asks(Data(ctx), request.FileName) ? Ok(File.ReadAllBytes(QuestionFile(request.FileName))) : Fail("Drawing not found.");
                }
                return request?.FileName != null && Data(ctx).AnswerFiles.TryGetValue(request.FileName, out var bytes) ? Ok(bytes) : Fail("Drawing not found.");
            });
            Post<DownloadDocumentRequest>("Checklist", "DownloadChecklistQuestionDocument", (ctx, request) =>
            {
                var data = Data(ctx);
                var asked = data.Templates.SelectMany(t => t.Sections).SelectMany(s => s.Questions)
                    .Any(q => q.ChecklistQuestionId == request?.DocumentRecord?.Id && q.DocumentFileName == request.DocumentName);
                return asked ? Ok(File.ReadAllBytes(QuestionFile(request.DocumentName))) : Fail("Document not found.");
            });
        }

        private static ChecklistData Data(Context ctx) => ctx.Data<ChecklistData>("Checklists");

        /// <summary>
        /// Whether a template has a section that a crew member who didn't make the checklist may edit.
        /// </summary>
        public static bool HasTCEditableSections(Context ctx, int templateId) => Data(ctx).Templates.Any(t => t.Id == templateId && t.Sections.Any(s => s.EditableByTC));

        /// <summary>
        /// The name that the report job gives a submitted checklist's report.
        /// </summary>
        public static string ReportFileName(int checklistId) => "Checklist" + checklistId + ".pdf";

        /// <summary>
        /// The URL that a report is handed out under.
        /// </summary>
        public static string ReportUrl(Context ctx, string fileName) => ctx.ApiUrl + "/Checklist/Reports/" + fileName;

        /// <summary>
        /// A checklist's report PDF: the heading lines, then each saved section with its questions'
        /// saved answers, or the picked choices' text (a tick box as Yes or No).
        /// </summary>
        public static byte[] Report(Context ctx, int checklistId, params string[] heading)
        {
            var data = Data(ctx);
            var checklist = Find(ctx, data, checklistId);
            var lines = heading.ToList();
            foreach (var section in checklist?.Sections ?? new List<StoredSection>())
            {
                var templateSection = Template(data, checklist).Sections.First(t => t.ChecklistTemplateSectionId == section.ChecklistTemplateSectionId);
                lines.Add(string.Empty);
                lines.Add(templateSection.SectionText + (section.MultiNumber == null ? string.Empty : " " + section.MultiNumber));
                foreach (var question in templateSection.Questions)
                {
                    var saved = section.Answers.FirstOrDefault(a => a.ChecklistQuestionId == question.ChecklistQuestionId) ?? new StoredAnswer();
                    var answer = question.AnswerChoices != null
                        ? string.Join(", ", question.AnswerChoices.Where(c => saved.SelectedChoiceIds.Contains(c.Id) || c.Id == saved.ChecklistMultiChoiceAnswerId).Select(c => c.Text))
                        : question.ChecklistAnswerTypeId == (byte)DataTypes.Tickbox && saved.Answer != null ? (saved.Answer == "1" ? "Yes" : "No") : saved.Answer;
                    lines.Add(question.QuestionText + ": " + answer);
                }
            }
            return Pdf.Make(lines.ToArray());
        }

        /// <summary>
        /// The file that a {companyUrl}/ChecklistFiles/ URL names: an uploaded photo or drawing, or a
        /// question's picture; null when there is none.
        /// </summary>
        public static byte[] StoredFile(Store store, Company company, string name)
        {
            var data = store.Data<ChecklistData>(company.Code, "Checklists");
            return data.AnswerFiles.TryGetValue(name, out var bytes) ? bytes : Asks(data, name) ? File.ReadAllBytes(QuestionFile(name)) : null;
        }

        /// <summary>
        /// A checklist; one started from a shift's list or a depot's templates is taken in here,
        /// with the sections the seed saved for it, when it is first asked for.
        /// </summary>
        private static StoredChecklist Find(Context ctx, ChecklistData data, int? checklistId)
        {
            var checklist = data.Checklists.FirstOrDefault(c => c.ChecklistId == checklistId);
            if (checklist?.StartTime != null)
            {
                return checklist;
            }
            var shiftChecklist = ShiftDetailsActions.Checklists(ctx).FirstOrDefault(c => c.ChecklistId == checklistId);
            var general = GeneralChecklistActions.Data(ctx).Checklists.FirstOrDefault(c => c.ChecklistId == checklistId);
            var templateId = shiftChecklist?.ChecklistTemplateId ?? general?.ChecklistTemplateId;
            if (templateId == null || !data.Templates.Any(t => t.Id == templateId))
            {
                return null;
            }
            // Both lists give every checklist its start as text by the time they are read.
            var start = (shiftChecklist?.StartDateTime ?? general.StartDateTime).ToDateTime(Constants.DefaultDateTimeFormat) ?? DateTime.Now;
            var sections = checklist?.Sections;
            data.Checklists.Remove(checklist);
            checklist = new StoredChecklist
            {
                ChecklistId = checklistId.Value,
                ShiftId = shiftChecklist?.ShiftId,
                ChecklistTemplateId = templateId.Value,
                DayOffset = (start.Date - DateTime.Today).Days,
                StartTime = start.ToString("HH:mm", CultureInfo.InvariantCulture),
                CreatedByEmployeeID = shiftChecklist?.CreatedByEmployeeId ?? general.CreatedByEmployeeId,
                CreatedByEmployeeName = shiftChecklist?.CreatedByEmployeeName ?? general.CreatedByEmployeeName,
                FinishDateTime = shiftChecklist?.FinishDateTime ?? general?.FinishDateTime,
                Sections = sections
            };
            data.Checklists.Add(checklist);
            return checklist;
        }

        private static ChecklistTemplate Template(ChecklistData data, StoredChecklist checklist) => data.Templates.First(t => t.Id == checklist.ChecklistTemplateId);

        /// <summary>
        /// Whether a template question has the picture of this name.
        /// </summary>
        private static bool Asks(ChecklistData data, string name) => data.Templates.SelectMany(t => t.Sections).SelectMany(s => s.Questions).Any(q => q.QuestionDrawingFileName == name);

        private static string QuestionFile(string name) => Path.Combine(AppContext.BaseDirectory, "Data", "Files", Path.GetFileName(name));

        private static string FileUrl(Context ctx, string fileName) => ctx.ApiUrl + "/ChecklistFiles/" + fileName;

        /// <summary>
        /// Keeps the uploaded file under its name (the same name replaces it); an empty file is refused.
        /// </summary>
        private static FileUploadResult Keep(Context ctx, FileUploadRequest request)
        {
            var item = request.FileUploadItems.FirstOrDefault(i => i.FileStream != null);
            if (item == null || item.FileStream.Length == 0 || string.IsNullOrEmpty(item.FileName))
            {
                return new FileUploadResult { Uploaded = false, UploadError = "No file was uploaded." };
            }
            var bytes = new byte[item.FileStream.Length];
            item.FileStream.ReadExactly(bytes);
            Data(ctx).AnswerFiles[item.FileName] = bytes;
            return new FileUploadResult { Uploaded = true, FileName = item.FileName, FileUrl = FileUrl(ctx, item.FileName), FileSize = bytes.Length };
        }

        /// <summary>
        /// The answer as saved: ids for a new one, the picked choices, and the photos tied to it.
        /// </summary>
        private static StoredAnswer Store(ChecklistData data, StoredChecklist checklist, StoredSection section, ChecklistAnswerModel model)
        {
            var answer = new StoredAnswer
            {
                ChecklistAnswerId = model.ChecklistAnswerId ?? data.NextAnswerId++,
                ChecklistQuestionId = model.ChecklistQuestionId,
                Answer = model.Answer,
                ChecklistMultiChoiceAnswerId = model.ChecklistMultiChoiceAnswerId,
                SelectedChoiceIds = (model.AnswerChoices ?? new List<PhraseItemModel>()).Where(c => c.Selected).Select(c => c.Id).ToList(),
                AnswerBinary = model.AnswerBinary,
                SignaturePoints = model.SignaturePoints,
                DrawingStorageUrl = model.DrawingStorageUrl,
                Photos = model.Photos ?? new List<ChecklistAnswerPhotoModel>()
            };
            // A unique id is given by the server to a section's first save.
            if (model.ChecklistAnswerTypeId == (byte)DataTypes.UniqueId && string.IsNullOrEmpty(answer.Answer))
            {
                answer.Answer = $"SSC-{checklist.ChecklistId}-{section.ChecklistSectionId}";
            }
            foreach (var photo in answer.Photos)
            {
                photo.ChecklistPhotoId ??= data.NextPhotoId++;
                photo.ChecklistId = checklist.ChecklistId;
                photo.ChecklistSectionId = section.ChecklistSectionId;
                photo.ChecklistAnswerId = answer.ChecklistAnswerId;
            }
            return answer;
        }

        /// <summary>
        /// The checklist as the app shows it: each section with its template's questions and the
        /// saved answers (an unsaved section has no ids and no answers yet).
        /// </summary>
        private static ChecklistEntryModel Entry(Context ctx, ChecklistData data, StoredChecklist checklist)
        {
            var template = Template(data, checklist);
            var start = DateTime.Today.AddDays(checklist.DayOffset).Add(TimeSpan.ParseExact(checklist.StartTime, @"hh\:mm", CultureInfo.InvariantCulture));
            var sections = checklist.Sections ?? template.Sections.Select(t => new StoredSection { ChecklistTemplateSectionId = t.ChecklistTemplateSectionId, CreatedByEmployeeID = checklist.CreatedByEmployeeID }).ToList();
            short number = 1;
            return new ChecklistEntryModel
            {
                ChecklistId = checklist.ChecklistId,
                ShiftId = checklist.ShiftId,
                ChecklistTemplateId = template.Id,
                ChecklistTemplateTitle = template.Title,
                StartDateTime = start.ToString(Constants.DefaultDateTimeFormat, CultureInfo.InvariantCulture),
                CreatedByEmployeeID = checklist.CreatedByEmployeeID,
                CreatedByEmployeeName = checklist.CreatedByEmployeeName,
                CheckListSections = sections.Select(section =>
                {
                    var templateSection = template.Sections.First(t => t.ChecklistTemplateSectionId == section.ChecklistTemplateSectionId);
                    return new ChecklistSectionModel
                    {
                        ChecklistSectionId = section.ChecklistSectionId,
                        ChecklistId = checklist.ChecklistId,
                        ChecklistTemplateSectionId = templateSection.ChecklistTemplateSectionId,
                        SectionNumber = number++,
                        SectionText = templateSection.SectionText,
                        AllowMultiple = templateSection.AllowMultiple,
                        MultiNumber = section.MultiNumber,
                        VisibleQuestionId = templateSection.VisibleQuestionId,
                        VisibleAnswerValue = templateSection.VisibleAnswerValue,
                        EditableByTC = templateSection.EditableByTC,
                        AllowMultiplePerTC = templateSection.AllowMultiplePerTC,
                        CreatedByEmployeeID = section.CreatedByEmployeeID,
                        Answers = templateSection.Questions.Select((question, i) => Answer(ctx, section, templateSection, question, (short)(i + 1))).ToList()
                    };
                }).ToList()
            };
        }

        private static ChecklistAnswerModel Answer(Context ctx, StoredSection section, TemplateSection templateSection, TemplateQuestion question, short sortOrder)
        {
            var saved = section.Answers.FirstOrDefault(a => a.ChecklistQuestionId == question.ChecklistQuestionId) ?? new StoredAnswer { Answer = question.DefaultValue };
            return new ChecklistAnswerModel
            {
                ChecklistAnswerId = saved.ChecklistAnswerId,
                ChecklistSectionId = section.ChecklistSectionId,
                Answer = saved.Answer,
                ChecklistMultiChoiceAnswerId = saved.ChecklistMultiChoiceAnswerId,
                AnswerBinary = saved.AnswerBinary,
                SignaturePoints = saved.SignaturePoints,
                SortOrder = sortOrder,
                DrawingStorageUrl = saved.DrawingStorageUrl,
                ChecklistTemplateSectionId = templateSection.ChecklistTemplateSectionId,
                ChecklistQuestionId = question.ChecklistQuestionId,
                ChecklistQuestion = new LinkedItem { Id = question.ChecklistQuestionId, Name = question.QuestionText, Entity = "ChecklistQuestion" },
                QuestionText = question.QuestionText,
                AdditionalLabel = question.AdditionalLabel,
                TextLines = question.TextLines,
                ChecklistAnswerTypeId = question.ChecklistAnswerTypeId,
                ChecklistMultiChoiceId = question.AnswerChoices == null ? null : question.ChecklistQuestionId,
                VisibleQuestionId = question.VisibleQuestionId,
                VisibleAnswerValue = question.VisibleAnswerValue,
                IsRequired = question.IsRequired,
                IsRangeRequired = question.IsRangeRequired,
                MinimumValue = question.MinimumValue,
                MaximumValue = question.MaximumValue,
                RangeWarning = question.RangeWarning,
                AllowDecimal = question.AllowDecimal,
                AllowPhotos = question.AllowPhotos,
                AllowChecklistCameraRoll = question.AllowChecklistCameraRoll,
                RequiredPhotos = question.RequiredPhotos,
                DefaultValue = question.DefaultValue,
                QuestionDrawingStorageUrl = question.QuestionDrawingFileName == null ? null : FileUrl(ctx, question.QuestionDrawingFileName),
                DrawingColor = question.DrawingColor,
                DocumentFileName = question.DocumentFileName,
                Photos = saved.Photos,
                AnswerChoices = question.AnswerChoices?.Select(c => new PhraseItemModel { Id = c.Id, Text = c.Text, FormattedText = c.Text, Value = c.Value, Selected = saved.SelectedChoiceIds.Contains(c.Id) }).ToList()
            };
        }
    }
}
