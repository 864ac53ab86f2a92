// Stands in for the web API's docket actions of the Shift controller (the app's ShiftController):
// a shift's docket made from the shift's crew, vehicles and arrow boards (seed section "DocketSeed"
// in Data/dockets.json, by shift id, else the shift's details), loaded with what the shift still
// lacks for its approval, saved against its concurrency stamp by its creator where only the creator
// may edit it, and approved by the supervisor with a signature; the dockets are kept in section
// "Dockets" for the run, and the shift's details (section "ShiftDetails") learn who made its docket
// and when it is approved.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using RennoNia.Models;
using RennoNia.Models.Checklist;
using RennoNia.Models.Shift;
using RennoNia.Models.Shift.Docket;

namespace RennoNiaServer
{
    public class DocketActions : Actions
    {
        public const int FirstDocketId = 7001;
        private static long stamp;

        /// <summary>
        /// A company's docket lists, its time zone and its shifts as a docket starts from them.
        /// </summary>
        public class DocketSeed
        {
            public string TimeZone { get; set; }
            public List<PhraseItemModel> WorkTypes { get; set; } = new List<PhraseItemModel>();
            public List<PhraseItemModel> Equipments { get; set; } = new List<PhraseItemModel>();
            public Dictionary<int, DocketShift> Shifts { get; set; } = new Dictionary<int, DocketShift>();
        }

        /// <summary>
        /// A shift's docket fields, crew, vehicles and boards, on the day DayOffset from today,
        /// scheduled StartTime to FinishTime (HH:mm) in TimeZone (else the company's); with a
        /// ShiftDocketId, its docket exists from the start, made by CreatedByEmployeeId.
        /// </summary>
        public class DocketShift : ShiftDocketModel
        {
            public int CreatedByEmployeeId { get; set; }
            public int DayOffset { get; set; }
            public string StartTime { get; set; }
            public string FinishTime { get; set; }
            public int? BreakMinutes { get; set; }
            public string TimeZone { get; set; }
        }

        /// <summary>
        /// A docket as kept: its shift and, once approved, the approval with the signature.
        /// </summary>
        public class StoredDocket : ShiftDocketModel
        {
            public int ShiftId { get; set; }
            public int CreatedByEmployeeId { get; set; }
            public ShiftDocketApprovalRequest Approval { get; set; }
        }

        protected override void Register()
        {
            Post<ShiftDocketRequest>("Shift", "CreateShiftAndEmployeeDocket", (ctx, request) =>
            {
                if (ShiftDetailsActions.CrewShift(ctx, request?.ShiftId) == null)
                {
                    return Fail("Shift not found.");
                }
                // Another team member made it first: no model, and the app says so.
                var docket = CreateDocket(ctx.Store, ctx.Company.Code, request.ShiftId.Value, ctx.EmployeeId);
                return Ok(docket == null ? null : View(ctx, docket));
            });

            Post<ShiftDocketRequest>("Shift", "GetShiftDocket", (ctx, request) =>
            {
                var docket = Dockets(ctx).Values.FirstOrDefault(d => d.ShiftDocketId == request?.ShiftDocketId || request?.ShiftDocketId == null && d.ShiftId == request?.ShiftId);
                return docket == null ? Fail("Shift docket not found.") : Ok(View(ctx, docket));
            });

            Post<ShiftDocketModel>("Shift", "SaveShiftDocket", (ctx, request) =>
            {
                if (request == null || !Dockets(ctx).TryGetValue(request.ShiftDocketId, out var docket))
                {
                    return Fail("Shift docket not found.");
                }
                if (docket.Approved)
                {
                    return Ok(new ShiftDocketSaveResponse { AlreadyApproved = true, Error = "This docket has already been approved." });
                }
                // As the app's edit rule: on a linked shift, or one restricted to the creator, only the
                // docket's creator saves it (a take-over makes another member its creator).
                var shift = ShiftDetailsActions.Shifts(ctx)[docket.ShiftId];
                if (docket.CreatedByEmployeeId != ctx.EmployeeId && (shift.LinkedShift || shift.RestrictDocketEditToCreatedBy))
                {
                    return Ok(new ShiftDocketSaveResponse { DocketCreatedByChanged = true, Error = "The docket has been taken over by " + shift.DocketCreatedByEmployeeName + ". Only its creator can save it." });
                }
                if (request.RowVersion == null || !request.RowVersion.SequenceEqual(docket.RowVersion))
                {
                    return Ok(new ShiftDocketSaveResponse { ConcurrencyError = true, Error = "The docket was changed by someone else after you opened it. It will be loaded again." });
                }
                Save(ctx, docket, request);
                return Ok(new ShiftDocketSaveResponse { Saved = true });
            });

            Post<ShiftDocketApprovalRequest>("Shift", "ApproveShiftDocket", (ctx, request) =>
            {
                if (request == null || !Dockets(ctx).TryGetValue(request.ShiftDocketId, out var docket))
                {
                    return Fail("Shift docket not found.");
                }
                if (docket.Approved)
                {
                    return Fail("This docket has already been approved.");
                }
                if (!request.SupervisorNotAvailable && !request.VerbalApproval && (request.Signature == null || request.Signature.Length == 0))
                {
                    return Fail("The supervisor's signature is required.");
                }
                docket.Approved = true;
                docket.Approval = request;
                docket.ApprovedBy = request.ApprovedBy;
                docket.ApprovedDate = request.ApprovedDateTime.ToLocalTime();
                docket.SupervisorNotAvailable = request.SupervisorNotAvailable;
                docket.SupervisorEmail = request.SupervisorEmail ?? docket.SupervisorEmail;
                docket.Rating = request.Rating;
                docket.RatingComments = request.RatingComments;
                docket.RowVersion = NewStamp();
                if (ShiftDetailsActions.Shifts(ctx).TryGetValue(docket.ShiftId, out var details))
                {
                    details.HasApprovedDocket = true;
                }
                return Ok(true);
            });
        }

        public static Dictionary<int, StoredDocket> Dockets(Context ctx) => Dockets(ctx.Store, ctx.Company.Code);

        /// <summary>
        /// The company's dockets, starting with those the seed says exist.
        /// </summary>
        public static Dictionary<int, StoredDocket> Dockets(Store store, string company)
        {
            var dockets = store.Data<Dictionary<int, StoredDocket>>(company, "Dockets");
            var seed = store.Data<DocketSeed>(company, "DocketSeed");
            foreach (var shift in seed.Shifts.Where(s => s.Value.ShiftDocketId > 0 && dockets.Count == 0).ToList())
            {
                dockets[shift.Value.ShiftDocketId] = Create(seed, shift.Key, shift.Value, shift.Value.ShiftDocketId, shift.Value.CreatedByEmployeeId);
            }
            return dockets;
        }

        /// <summary>
        /// Makes the shift's docket as employeeId (from its docket seed, else from its details), and
        /// tells the shift's details; null when the shift has one already.
        /// </summary>
        public static StoredDocket CreateDocket(Store store, string company, int shiftId, int employeeId)
        {
            var dockets = Dockets(store, company);
            if (dockets.Values.Any(d => d.ShiftId == shiftId))
            {
                return null;
            }
            var seed = store.Data<DocketSeed>(company, "DocketSeed");
            var docket = Create(seed, shiftId, seed.Shifts.GetValueOrDefault(shiftId) ?? FromDetails(store, company, seed, shiftId), dockets.Keys.DefaultIfEmpty(FirstDocketId - 1).Max() + 1, employeeId);
            dockets[docket.ShiftDocketId] = docket;
            if (store.Data<Dictionary<int, ShiftDetailsSeed>>(company, "ShiftDetails").TryGetValue(shiftId, out var details))
            {
                details.ShiftDocketId = docket.ShiftDocketId;
                details.DocketCreatedByEmployeeId = employeeId;
                details.DocketCreatedByEmployeeName = details.Crew.FirstOrDefault(c => c.EmployeeId == employeeId)?.EmployeeName;
            }
            return docket;
        }

        /// <summary>
        /// The docket of a shift: its crew at the scheduled times (a finish before the start is the
        /// next day), its vehicles and boards, numbered from the docket's id.
        /// </summary>
        private static StoredDocket Create(DocketSeed seed, int shiftId, DocketShift shift, int id, int employeeId)
        {
            var docket = JObject.FromObject(shift).ToObject<StoredDocket>();
            docket.ShiftId = shiftId;
            docket.CreatedByEmployeeId = employeeId;
            var date = DateTime.Today.AddDays(shift.DayOffset);
            var start = date.Add(TimeSpan.Parse(shift.StartTime, CultureInfo.InvariantCulture));
            var finish = date.Add(TimeSpan.Parse(shift.FinishTime, CultureInfo.InvariantCulture));
            finish = finish > start ? finish : finish.AddDays(1);
            docket.ShiftDocketId = id;
            docket.ShiftDate = docket.DefaultStartDate = date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            docket.WorkTypes = seed.WorkTypes;
            docket.Equipments = seed.Equipments;
            docket.AfterCares = new List<ShiftDocketAfterCareModel>();
            // A seeded approved docket was approved at the shift's finish.
            docket.ApprovedDate ??= docket.Approved ? finish : null;
            var row = id * 10;
            foreach (var employee in docket.Employees)
            {
                employee.ShiftDocketEmployeeId = ++row;
                employee.ShiftDocketId = id;
                employee.TimeZone = shift.TimeZone ?? seed.TimeZone;
                employee.WorkTypeName = seed.WorkTypes.FirstOrDefault(w => w.Id == employee.WorkTypeId)?.Text;
                employee.ScheduleStartDateTime = start;
                employee.StartDateTime = start.ToString(Constants.DefaultDateTimeFormat, CultureInfo.InvariantCulture);
                employee.FinishDateTime = finish.ToString(Constants.DefaultDateTimeFormat, CultureInfo.InvariantCulture);
                employee.DefaultStartDate = employee.DefaultBreakStartDate = docket.ShiftDate;
                employee.DefaultFinishDate = finish.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                employee.BreakMinutes = shift.BreakMinutes;
            }
            docket.Vehicles.ForEach(v => v.ShiftDocketVehicleId = ++row);
            docket.Boards.ForEach(b => b.ShiftDocketArrowBoardId = ++row);
            docket.RowVersion = NewStamp();
            return docket;
        }

        /// <summary>
        /// A shift without docket seed as its docket starts: the details' client, place, crew (work
        /// type by name), vehicles ("type - rego") and boards ("rego type"), from the site start to
        /// the shift list's finish.
        /// </summary>
        private static DocketShift FromDetails(Store store, string company, DocketSeed seed, int shiftId)
        {
            var details = store.Data<Dictionary<int, ShiftDetailsSeed>>(company, "ShiftDetails")[shiftId];
            return new DocketShift
            {
                DayOffset = details.DayOffset,
                StartTime = details.SiteStartTime,
                FinishTime = store.Data<List<ShiftEntry>>(company, "ShiftEmployees").First(e => e.ShiftID == shiftId).FinishSiteTimeText,
                ShiftType = details.ShiftModel.ShiftType,
                CompanyName = details.ShiftModel.ClientName,
                Location = details.ShiftModel.Location,
                SiteForeman = details.ShiftModel.SiteContactName,
                ShiftPermitName = details.ShiftPermitName,
                Employees = details.Crew.Select(c => new ShiftDocketEmployeeModel { ShiftEmployeeId = c.ShiftEmployeeID, EmployeeName = c.EmployeeName, WorkTypeId = seed.WorkTypes.FirstOrDefault(w => w.Text == c.WorkType)?.Id ?? 0 }).ToList(),
                Vehicles = (details.ShiftVehicles ?? new List<ShiftVehicleModel>()).Select(v => (v.Driver, Parts: v.Vehicle.Split(" - ")))
                    .Select(v => new ShiftDocketVehicleModel { Type = v.Parts[0], Rego = v.Parts.Last(), Driver = v.Driver }).ToList(),
                Boards = (details.ShiftArrowBoards ?? new List<ShiftArrowBoardModel>()).Select(b => b.ArrowBoard.Split(' ', 2))
                    .Select(b => new ShiftDocketArrowBoardModel { Rego = b[0], Type = b.Last() }).ToList()
            };
        }

        /// <summary>
        /// Keeps what the app edits: docket number and comment, each employee's times, work type and
        /// no-show, the vehicles' arrow-board answer, and the after care (a row without an id is
        /// new, a Deleted one goes); then a new stamp.
        /// </summary>
        private static void Save(Context ctx, StoredDocket docket, ShiftDocketModel request)
        {
            docket.DocketNumber = request.DocketNumber;
            docket.Comment = request.Comment;
            foreach (var sent in request.Employees ?? new List<ShiftDocketEmployeeModel>())
            {
                var employee = docket.Employees.FirstOrDefault(e => e.ShiftDocketEmployeeId == sent.ShiftDocketEmployeeId);
                if (employee != null)
                {
                    employee.StartDateTime = sent.StartDateTime;
                    employee.StartOffset = sent.StartOffset;
                    employee.FinishDateTime = sent.FinishDateTime;
                    employee.FinishOffset = sent.FinishOffset;
                    employee.BreakStartDateTime = sent.BreakStartDateTime;
                    employee.BreakStartOffset = sent.BreakStartOffset;
                    employee.BreakMinutes = sent.BreakMinutes;
                    employee.NoShow = sent.NoShow;
                    employee.WorkTypeId = sent.WorkTypeId;
                    employee.WorkTypeName = docket.WorkTypes.FirstOrDefault(w => w.Id == sent.WorkTypeId)?.Text;
                }
            }
            foreach (var sent in request.Vehicles ?? new List<ShiftDocketVehicleModel>())
            {
                var vehicle = docket.Vehicles.FirstOrDefault(v => v.ShiftDocketVehicleId == sent.ShiftDocketVehicleId);
                if (vehicle != null)
                {
                    vehicle.RoofMountedArrowBoardUsed = sent.RoofMountedArrowBoardUsed;
                }
            }
            foreach (var sent in request.AfterCares ?? new List<ShiftDocketAfterCareModel>())
            {
                docket.AfterCares.RemoveAll(a => a.ShiftDocketAfterCareId == sent.ShiftDocketAfterCareId);
                if (!sent.Deleted)
                {
                    sent.ShiftDocketAfterCareId ??= Dockets(ctx).Values.SelectMany(d => d.AfterCares).Select(a => a.ShiftDocketAfterCareId ?? 0).DefaultIfEmpty(0).Max() + 1;
                    sent.Equipment = sent.EquipmentId.HasValue ? docket.Equipments.FirstOrDefault(e => e.Id == sent.EquipmentId)?.Text : sent.Equipment;
                    sent.ShiftDocketVehicleRego = docket.Vehicles.FirstOrDefault(v => v.ShiftDocketVehicleId == sent.ShiftDocketVehicleId)?.Rego;
                    docket.AfterCares.Add(sent);
                }
            }
            docket.RowVersion = NewStamp();
        }

        /// <summary>
        /// What the app gets: a copy, without what only the server keeps, and what the shift lacks
        /// for the approval as it stands: each required template without a submitted checklist, each
        /// confirmed driver without a submitted checklist of a driver template (as the details page
        /// names them), a permit activated but not yet deactivated, and a checklist started and not
        /// yet submitted.
        /// </summary>
        private static ShiftDocketModel View(Context ctx, StoredDocket docket)
        {
            var view = JObject.FromObject(docket).ToObject<ShiftDocketModel>();
            var shift = ShiftDetailsActions.Shifts(ctx)[docket.ShiftId];
            var submitted = ShiftDetailsActions.Checklists(ctx).Where(c => c.ShiftId == docket.ShiftId && c.FinishDateTime != null).ToList();
            var templates = shift.ChecklistTemplateItems ?? new List<ChecklistTemplateItem>();
            view.MissingRequiredChecklists = templates.Where(t => t.RequiredWithDocket && !t.RequiredForDriver && !submitted.Any(c => c.ChecklistTemplateId == t.ChecklistTemplate.Id))
                .Select(t => t.FormattedChecklistTemplateTitle).ToList();
            view.MissingRequiredDriverChecklists = (
                from t in templates.Where(t => t.RequiredForDriver)
                from v in shift.ShiftVehicles ?? new List<ShiftVehicleModel>()
                where v.DriverEmployee != null && v.DriverEmployeeConfirmed && !v.DriverEmployeeNoShow
                    && !submitted.Any(c => c.ChecklistTemplateId == t.ChecklistTemplate.Id && c.CreatedByEmployeeId == v.DriverEmployee.Id)
                select new DriverChecklistItem
                {
                    DriverShiftEmployeeId = shift.Crew.First(c => c.EmployeeId == v.DriverEmployee.Id).ShiftEmployeeID,
                    ChecklistTemplateId = t.ChecklistTemplate.Id.Value,
                    FormattedDriverChecklistTemplateName = t.ChecklistTemplate.Name + " (Driver: " + v.DriverEmployee.Name + ")"
                }).ToList();
            view.ShiftPermitDeactivationPending = shift.PermitActivation != null && shift.PermitDeactivation == null;
            view.HasIncompleteChecklists = ShiftDetailsActions.Checklists(ctx).Any(c => c.ShiftId == docket.ShiftId && c.FinishDateTime == null);
            return view;
        }

        private static byte[] NewStamp() => BitConverter.GetBytes(System.Threading.Interlocked.Increment(ref stamp));
    }
}
