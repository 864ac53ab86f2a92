// Stands in for the web API's Checklist controller for general (non-shift) checklists (the app's
// ChecklistController as the Checklists tab calls it): the depots and their checklist templates,
// the day's checklists of the signed-in employee, creating and deleting one, and its report PDF
// (seed section "GeneralChecklists" in Data/generalchecklists.json; the answers are the checklist's,
// see ChecklistActions). A submitted checklist's report is made by the next GeneralChecklistItems
// call, standing in for the server's report job.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RennoNia.Models;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;
using RennoNia.Models.Document;

namespace RennoNiaServer
{
    public class GeneralChecklistData
    {
        public List<PhraseItemModel> Depots { get; set; } = new List<PhraseItemModel>();
        public List<GeneralChecklistTemplate> Templates { get; set; } = new List<GeneralChecklistTemplate>();
        public List<GeneralChecklist> Checklists { get; set; } = new List<GeneralChecklist>();
        public int NextChecklistId { get; set; } = 601;
    }

    public class GeneralChecklistTemplate
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public List<int> DepotIds { get; set; } = new List<int>();
    }

    /// <summary>
    /// A general checklist; the seed gives its day as DayOffset from today with StartTime and
    /// FinishTime (HH:mm), a created one its StartDateTime.
    /// </summary>
    public class GeneralChecklist
    {
        public int ChecklistId { get; set; }
        public int ChecklistTemplateId { get; set; }
        public int DepotId { get; set; }
        public int DayOffset { get; set; }
        public string StartTime { get; set; }
        public string FinishTime { get; set; }
        public string StartDateTime { get; set; }
        public string FinishDateTime { get; set; }
        public int CreatedByEmployeeId { get; set; }
        public string CreatedByEmployeeName { get; set; }
        public string ReportFileName { get; set; }
    }

    public class GeneralChecklistActions : Actions
    {
        private const string DateFormat = "dd/MM/yyyy";

        protected override void Register()
        {
            Post<GeneralChecklistRequest>("Checklist", "GeneralChecklistModel", (ctx, request) =>
            {
                if (!DateTime.TryParseExact(request?.CurrentDate, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                {
                    return Fail("Invalid current date.");
                }
                var data = Data(ctx);
                var depots = data.Depots;
                return Ok(new GeneralChecklistModel
                {
                    Depots = depots,
                    // The templates of the first depot, the one a checklist gets when none is picked.
                    ChecklistTemplates = depots.Count > 0 ? Templates(data, depots[0].Id) : new List<PhraseItemModel>(),
                    ChecklistItems = Items(ctx, data, date)
                });
            });
            Post<object>("Checklist", "GeneralChecklistItems", (ctx, request) =>
            {
                var data = Data(ctx);
                foreach (var checklist in data.Checklists.Where(c => c.FinishDateTime != null && c.ReportFileName == null))
                {
                    checklist.ReportFileName = ChecklistActions.ReportFileName(checklist.ChecklistId);
                }
                return Ok(Items(ctx, data, DateTime.Today));
            });
            Post<LinkedItem>("Checklist", "GeneralChecklistTemplates", (ctx, request) =>
            {
                var data = Data(ctx);
                return data.Depots.Any(d => d.Id == request?.Id) ? Ok(Templates(data, request.Id.Value)) : Fail("Depot not found.");
            });
            Post<CreateChecklistRequest>("Checklist", "CreateShiftCheckList", (ctx, request) => CreateGeneralChecklist(ctx, request) ?? ChecklistListActions.CreateShiftChecklist(ctx, request));
            Post<LinkedItem>("Checklist", "DeleteChecklist", (ctx, request) => DeleteGeneralChecklist(ctx, request) ?? ChecklistListActions.DeleteShiftChecklist(ctx, request));
            Post<DownloadDocumentRequest>("Checklist", "DownloadChecklistDocument", (ctx, request) => DownloadGeneralChecklistReport(ctx, request?.DocumentRecord) ?? ShiftDetailsActions.DownloadShiftChecklistReport(ctx, request?.DocumentRecord));
        }

        /// <summary>
        /// The report PDF of a general checklist (null when the record is no general checklist).
        /// </summary>
        public static Reply DownloadGeneralChecklistReport(Context ctx, LinkedItem record)
        {
            var checklist = Data(ctx).Checklists.FirstOrDefault(c => c.ChecklistId == record?.Id);
            if (checklist == null)
            {
                return null;
            }
            return checklist.ReportFileName == null ? Fail("The checklist report has not been made yet.") : Ok(Report(ctx, checklist));
        }

        /// <summary>
        /// Creates a checklist without a shift at the request's depot (null for a request with a shift).
        /// </summary>
        public static Reply CreateGeneralChecklist(Context ctx, CreateChecklistRequest request)
        {
            if (request?.ShiftId != null)
            {
                return null;
            }
            var data = Data(ctx);
            var template = data.Templates.FirstOrDefault(t => t.Id == request?.ChecklistTemplateId);
            if (template == null || !template.DepotIds.Contains(request.DepotId ?? 0))
            {
                return Fail("The checklist template is not available at this depot.");
            }
            var checklist = new GeneralChecklist
            {
                ChecklistId = data.NextChecklistId++,
                ChecklistTemplateId = template.Id,
                DepotId = request.DepotId.Value,
                StartDateTime = request.StartDateTime ?? DateTime.Now.ToString(Constants.DefaultDateTimeFormat, CultureInfo.InvariantCulture),
                CreatedByEmployeeId = ctx.EmployeeId,
                CreatedByEmployeeName = (string)ctx.User["EmployeeName"]
            };
            data.Checklists.Add(checklist);
            return Ok(Item(ctx, data, checklist));
        }

        /// <summary>
        /// Deletes a general checklist that is not submitted (null when the id is no general checklist).
        /// </summary>
        public static Reply DeleteGeneralChecklist(Context ctx, LinkedItem request)
        {
            var data = Data(ctx);
            var checklist = data.Checklists.FirstOrDefault(c => c.ChecklistId == request?.Id);
            if (checklist == null)
            {
                return null;
            }
            if (checklist.FinishDateTime != null)
            {
                return Fail("A submitted checklist cannot be deleted.");
            }
            data.Checklists.Remove(checklist);
            return Ok(true);
        }

        /// <summary>
        /// The company's data, with the seed's relative days turned into dates.
        /// </summary>
        public static GeneralChecklistData Data(Context ctx)
        {
            var data = ctx.Data<GeneralChecklistData>("GeneralChecklists");
            foreach (var checklist in data.Checklists.Where(c => c.StartDateTime == null))
            {
                var day = DateTime.Today.AddDays(checklist.DayOffset).ToString(DateFormat, CultureInfo.InvariantCulture);
                checklist.StartDateTime = day + " " + checklist.StartTime + ":00";
                checklist.FinishDateTime = checklist.FinishTime == null ? null : day + " " + checklist.FinishTime + ":00";
            }
            data.NextChecklistId = Math.Max(data.NextChecklistId, data.Checklists.Select(c => c.ChecklistId + 1).DefaultIfEmpty(601).Max());
            return data;
        }

        private static List<PhraseItemModel> Templates(GeneralChecklistData data, int depotId)
        {
            return data.Templates.Where(t => t.DepotIds.Contains(depotId))
                .Select(t => new PhraseItemModel { Id = t.Id, Text = t.Title, FormattedText = t.Title, Value = t.Id.ToString() })
                .ToList();
        }

        /// <summary>
        /// The day's checklists that the employee made or may answer sections of.
        /// </summary>
        private static List<ChecklistItemModel> Items(Context ctx, GeneralChecklistData data, DateTime date)
        {
            var day = date.ToString(DateFormat, CultureInfo.InvariantCulture);
            return data.Checklists
                .Where(c => c.StartDateTime.StartsWith(day) && (c.CreatedByEmployeeId == ctx.EmployeeId || ChecklistActions.HasTCEditableSections(ctx, c.ChecklistTemplateId)))
                .OrderBy(c => DateTime.ParseExact(c.StartDateTime, Constants.DefaultDateTimeFormat, CultureInfo.InvariantCulture))
                .Select(c => Item(ctx, data, c))
                .ToList();
        }

        private static ChecklistItemModel Item(Context ctx, GeneralChecklistData data, GeneralChecklist checklist)
        {
            var title = data.Templates.FirstOrDefault(t => t.Id == checklist.ChecklistTemplateId)?.Title;
            return new ChecklistItemModel
            {
                Checklist = new LinkedItem { Id = checklist.ChecklistId, Name = title, Entity = "Checklist" },
                ChecklistId = checklist.ChecklistId,
                ChecklistTemplateId = checklist.ChecklistTemplateId,
                ChecklistTemplateTitle = title,
                StartDateTime = checklist.StartDateTime,
                FinishDateTime = checklist.FinishDateTime,
                ChecklistReportFileName = checklist.ReportFileName,
                ChecklistReportURL = checklist.ReportFileName == null ? null : ChecklistActions.ReportUrl(ctx, checklist.ReportFileName),
                HasTCEditableSections = ChecklistActions.HasTCEditableSections(ctx, checklist.ChecklistTemplateId),
                CreatedByEmployeeId = checklist.CreatedByEmployeeId,
                CreatedByEmployeeName = checklist.CreatedByEmployeeName,
                CreatedByMe = checklist.CreatedByEmployeeId == ctx.EmployeeId
            };
        }

        /// <summary>
        /// The report of the checklist's title, times, creator and answers.
        /// </summary>
        private static byte[] Report(Context ctx, GeneralChecklist checklist)
        {
            var data = Data(ctx);
            return ChecklistActions.Report(ctx, checklist.ChecklistId,
                data.Templates.FirstOrDefault(t => t.Id == checklist.ChecklistTemplateId)?.Title + " (Checklist " + checklist.ChecklistId + ")",
                "Depot: " + data.Depots.FirstOrDefault(d => d.Id == checklist.DepotId)?.Text,
                "Started: " + checklist.StartDateTime + "  Submitted: " + checklist.FinishDateTime,
                "Created by: " + checklist.CreatedByEmployeeName);
        }
    }
}
