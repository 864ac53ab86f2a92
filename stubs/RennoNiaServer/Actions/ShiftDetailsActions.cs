// Stands in for the web API's Shift controller actions behind the app's shift details page: the
// details of a shift (seed section "ShiftDetails" in Data/shiftdetails.json, dates relative to
// today), its permit, its documents (files in Data/Files) and their download, the take-over of a
// linked shift's docket and the list of the shift's checklists (section "ShiftChecklists"), whose
// submitted ones get their report by the read after the one that first lists them without it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using RennoNia.Models;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;
using RennoNia.Models.Document;
using RennoNia.Models.Shift;
using RennoNia.Models.Shift.Docket;

namespace RennoNiaServer
{
    /// <summary>
    /// One crew member of a shift: the app's row plus the employee it belongs to.
    /// </summary>
    public class CrewMember : ShiftEmployeeModel
    {
        public int EmployeeId { get; set; }
    }

    /// <summary>
    /// A shift's details as the server keeps them: the shift is DayOffset days from today, its
    /// site starts at SiteStartTime; the docket fields say who made the docket.
    /// </summary>
    public class ShiftDetailsSeed : ShiftDetailsModel
    {
        public int DayOffset { get; set; }
        public string SiteStartTime { get; set; }
        public int? DocketCreatedByEmployeeId { get; set; }
        public List<CrewMember> Crew { get; set; } = new List<CrewMember>();
        public List<ShiftDocumentItemModel> Documents { get; set; } = new List<ShiftDocumentItemModel>();
        public ShiftPermitRequest PermitActivation { get; set; }
        public ShiftPermitRequest PermitDeactivation { get; set; }
    }

    /// <summary>
    /// A checklist of a shift as the list shows it; a seeded one starts DayOffset days from today
    /// at StartTime (and was submitted at FinishTime, if given).
    /// </summary>
    public class ShiftChecklist : ChecklistItemModel
    {
        public int DayOffset { get; set; }
        public string StartTime { get; set; }
        public string FinishTime { get; set; }

        /// <summary>
        /// Listed as submitted without its report: the next read of the list makes the report.
        /// </summary>
        public bool ReportDue { get; set; }
    }

    public class ShiftDetailsActions : Actions
    {
        public const string DateFormat = "dd/MM/yyyy";

        protected override void Register()
        {
            Post<ShiftDetailsRequest>("Shift", "ShiftDetails", (ctx, request) =>
            {
                var shift = Shifts(ctx).GetValueOrDefault(request?.ShiftId ?? 0);
                var me = shift?.Crew.FirstOrDefault(c => c.ShiftEmployeeID == request.ShiftEmployeeId && c.EmployeeId == ctx.EmployeeId);
                if (me == null)
                {
                    return Fail("Shift not found.");
                }
                var date = DateTime.Today.AddDays(shift.DayOffset);
                var model = shift.ShiftModel;
                model.Shift = new LinkedItem { Id = model.ShiftID, Name = model.ClientName, Entity = "Shift" };
                model.ShiftDate = date;
                model.SiteStartDate = model.DepotStartDate = date.ToString(DateFormat, CultureInfo.InvariantCulture);
                model.PermitActivatedDateTime = shift.PermitActivation?.ActionDateTime;
                model.PermitDeactivatedDateTime = shift.PermitDeactivation?.ActionDateTime;
                foreach (var member in shift.Crew)
                {
                    member.ShiftID = model.ShiftID;
                    member.ShiftDate = member.SiteStartDate = member.DepotStartDate = model.SiteStartDate;
                }
                return Ok(new ShiftDetailsModel
                {
                    ShiftDocketId = shift.ShiftDocketId,
                    SiteStartDateTime = date + TimeSpan.Parse(shift.SiteStartTime, CultureInfo.InvariantCulture),
                    ShiftModel = model,
                    ShiftEmployees = shift.Crew.Cast<ShiftEmployeeModel>().ToList(),
                    ShiftVehicles = shift.ShiftVehicles ?? new List<ShiftVehicleModel>(),
                    ShiftArrowBoards = shift.ShiftArrowBoards ?? new List<ShiftArrowBoardModel>(),
                    CheckListItems = ChecklistsOf(ctx, model.ShiftID),
                    ChecklistTemplateItems = shift.ChecklistTemplateItems ?? new List<ChecklistTemplateItem>(),
                    HasApprovedDocket = shift.HasApprovedDocket,
                    DocketPerEmployee = shift.DocketPerEmployee,
                    CanCreateDocket = shift.CanCreateDocket,
                    CreateOwnDocket = shift.CreateOwnDocket,
                    PreventDocketBeforeShiftStart = shift.PreventDocketBeforeShiftStart,
                    EnableShiftPermit = shift.EnableShiftPermit,
                    ShiftPermitName = shift.ShiftPermitName,
                    DocketCreatedByMe = shift.ShiftDocketId != null && shift.DocketCreatedByEmployeeId == ctx.EmployeeId,
                    DocketCreatedByEmployeeName = shift.DocketCreatedByEmployeeName,
                    SupervisorShiftEmployee = me.Supervisor,
                    TeamLeaderShiftEmployee = me.TeamLeader,
                    ShowSiteContactDetails = shift.ShowSiteContactDetails,
                    LinkedShift = shift.LinkedShift,
                    ShiftWithTeamDocketEmployees = shift.ShiftWithTeamDocketEmployees,
                    RestrictDocketEditToCreatedBy = shift.RestrictDocketEditToCreatedBy,
                    DocketCreatedByLinkedSupervisor = shift.DocketCreatedByLinkedSupervisor
                });
            });

            Post<ShiftPermitRequest>("Shift", "ActivateShiftPermit", (ctx, request) => SetPermit(ctx, request, true));
            Post<ShiftPermitRequest>("Shift", "DeactivateShiftPermit", (ctx, request) => SetPermit(ctx, request, false));

            Post<ShiftDocumentsRequest>("Shift", "ShiftDocuments", (ctx, request) =>
            {
                var shift = CrewShift(ctx, request?.Shift?.Id);
                return shift == null ? Fail("Shift not found.") : Ok(shift.Documents);
            });

            Post<DownloadDocumentRequest>("Shift", "DownloadShiftDocument", (ctx, request) =>
                request?.DocumentRecord?.Entity == "Checklist" ? DownloadShiftChecklistReport(ctx, request.DocumentRecord) : Download(ctx, request?.DocumentRecord));

            Post<LinkedItem>("Shift", "TakeOverLinkedShiftDocket", (ctx, request) =>
            {
                var shift = Shifts(ctx).Values.FirstOrDefault(s => s.ShiftDocketId != null && s.ShiftDocketId == request?.Id);
                if (shift == null)
                {
                    return Fail("Docket not found.");
                }
                var me = shift.Crew.FirstOrDefault(c => c.EmployeeId == ctx.EmployeeId);
                if (me == null || !me.Supervisor || !shift.LinkedShift)
                {
                    return Ok(new TakeOverShiftDocketResponse { ErrorMessage = "Only a supervisor of a linked shift can take over its docket." });
                }
                if (shift.HasApprovedDocket)
                {
                    return Ok(new TakeOverShiftDocketResponse { ErrorMessage = "The docket has already been approved." });
                }
                shift.DocketCreatedByEmployeeId = ctx.EmployeeId;
                shift.DocketCreatedByEmployeeName = me.EmployeeName;
                DocketActions.Dockets(ctx)[shift.ShiftDocketId.Value].CreatedByEmployeeId = ctx.EmployeeId;
                return Ok(new TakeOverShiftDocketResponse { TakenOver = true });
            });

            Post<LinkedItem>("Shift", "ChecklistItems", (ctx, request) =>
            {
                var shift = CrewShift(ctx, request?.Id);
                return shift == null ? Fail("Shift not found.") : Ok(ChecklistsOf(ctx, shift.ShiftModel.ShiftID));
            });
        }

        public static Dictionary<int, ShiftDetailsSeed> Shifts(Context ctx) => ctx.Data<Dictionary<int, ShiftDetailsSeed>>("ShiftDetails");

        /// <summary>
        /// The shift if the signed-in employee is on its crew, else null.
        /// </summary>
        public static ShiftDetailsSeed CrewShift(Context ctx, int? shiftId)
        {
            var shift = Shifts(ctx).GetValueOrDefault(shiftId ?? 0);
            return shift != null && shift.Crew.Any(c => c.EmployeeId == ctx.EmployeeId) ? shift : null;
        }

        public static List<ShiftChecklist> Checklists(Context ctx)
        {
            var checklists = ctx.Data<List<ShiftChecklist>>("ShiftChecklists");
            foreach (var checklist in checklists.Where(c => c.StartDateTime == null))
            {
                var date = DateTime.Today.AddDays(checklist.DayOffset).ToString(DateFormat, CultureInfo.InvariantCulture);
                checklist.StartDateTime = date + " " + checklist.StartTime + ":00";
                checklist.FinishDateTime = checklist.FinishTime == null ? null : date + " " + checklist.FinishTime + ":00";
                checklist.Checklist = new LinkedItem { Id = checklist.ChecklistId, Name = checklist.ChecklistTemplateTitle, Entity = "Checklist" };
            }
            return checklists;
        }

        /// <summary>
        /// The shift's checklists as the signed-in employee sees them. Stands in for the server's
        /// report job too, as GeneralChecklistItems does for the depots: a submitted checklist that
        /// an earlier read listed without its report has it now.
        /// </summary>
        public static List<ChecklistItemModel> ChecklistsOf(Context ctx, int shiftId)
        {
            var checklists = Checklists(ctx).Where(c => c.ShiftId == shiftId).ToList();
            foreach (var checklist in checklists.Where(c => c.FinishDateTime != null && c.ChecklistReportFileName == null))
            {
                if (checklist.ReportDue)
                {
                    checklist.ChecklistReportFileName = ChecklistActions.ReportFileName(checklist.ChecklistId.Value);
                    checklist.ChecklistReportURL = ChecklistActions.ReportUrl(ctx, checklist.ChecklistReportFileName);
                }
                checklist.ReportDue = true;
            }
            checklists.ForEach(c => (c.CreatedByMe, c.HasTCEditableSections) = (c.CreatedByEmployeeId == ctx.EmployeeId, ChecklistActions.HasTCEditableSections(ctx, c.ChecklistTemplateId)));
            return checklists.Cast<ChecklistItemModel>().ToList();
        }

        private static Reply SetPermit(Context ctx, ShiftPermitRequest request, bool activate)
        {
            var shift = CrewShift(ctx, request?.ShiftId);
            if (shift == null || !shift.EnableShiftPermit)
            {
                return Fail("This shift has no permit.");
            }
            if (activate ? shift.PermitActivation != null : shift.PermitActivation == null || shift.PermitDeactivation != null)
            {
                return Fail(activate ? "The permit has already been activated." : shift.PermitActivation == null ? "The permit has not been activated." : "The permit has already been deactivated.");
            }
            if (activate)
            {
                shift.PermitActivation = request;
            }
            else
            {
                shift.PermitDeactivation = request;
            }
            return Ok(true);
        }

        /// <summary>
        /// A submitted shift checklist's report, made from the checklist (also served by
        /// Checklist/DownloadChecklistDocument, see GeneralChecklistActions).
        /// </summary>
        public static Reply DownloadShiftChecklistReport(Context ctx, LinkedItem record)
        {
            var checklist = Checklists(ctx).FirstOrDefault(c => c.ChecklistId == record?.Id);
            if (checklist == null || CrewShift(ctx, checklist.ShiftId) == null)
            {
                return Fail("Checklist not found.");
            }
            if (string.IsNullOrEmpty(checklist.ChecklistReportFileName))
            {
                return Fail("The checklist has no report yet.");
            }
            return Ok(ChecklistActions.Report(ctx, checklist.ChecklistId.Value, checklist.ChecklistTemplateTitle, "Checklist " + checklist.ChecklistId,
                "Started " + checklist.StartDateTime + " by " + checklist.CreatedByEmployeeName, "Submitted " + checklist.FinishDateTime));
        }

        /// <summary>
        /// A shift document by its record.
        /// </summary>
        private static Reply Download(Context ctx, LinkedItem record)
        {
            var document = Shifts(ctx).Values.Where(s => s.Crew.Any(c => c.EmployeeId == ctx.EmployeeId)).SelectMany(s => s.Documents)
                .FirstOrDefault(d => d.Document.Id == record?.Id && d.Document.Entity == record?.Entity);
            if (document == null)
            {
                return Fail("Document not found.");
            }
            return Ok(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", "Files", document.FileName)));
        }
    }

    /// <summary>
    /// Writes a one-page PDF holding the given lines of text (the checklists' reports).
    /// </summary>
    public static class Pdf
    {
        public static byte[] Make(params string[] lines)
        {
            var text = "BT /F1 12 Tf 50 780 Td 16 TL " + string.Concat(lines.Select(l => "(" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") ' ")) + "ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new System.Text.StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append(o.ToString("D10")).Append(" 00000 n \n"));
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return System.Text.Encoding.Latin1.GetBytes(pdf.ToString());
        }
    }
}
