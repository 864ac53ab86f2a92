// Stands in for the web API's Employee controller (the app's EmployeeController): the employee's
// leave requests with their pick lists (seed section "Leave"), work times by day ("WorkTimes") and
// document wallet ("Wallet", its files in Data/Files), all from Data/employee.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RennoNia.Models;
using RennoNia.Models.Core;
using RennoNia.Models.Document;
using RennoNia.Models.Employee;

namespace RennoNiaServer
{
    public class LeaveRecord
    {
        public int EmployeeUnavailableId { get; set; }
        public int EmployeeId { get; set; }
        public short UnavailableReasonId { get; set; }
        public byte UnavailableShiftTypeId { get; set; }
        public int StartDayOffset { get; set; }
        public DateTime? StartDate { get; set; }
        public byte StartShiftTypeId { get; set; }
        public int FinishDayOffset { get; set; }
        public DateTime? FinishDate { get; set; }
        public byte FinishShiftTypeId { get; set; }
        public string Comments { get; set; }
        public string LeaveStatus { get; set; }
    }

    public class LeaveData
    {
        public List<PhraseItemModel> UnavailableReasons { get; set; } = new List<PhraseItemModel>();
        public List<PhraseItemModel> ShiftTypes { get; set; } = new List<PhraseItemModel>();
        public List<PhraseItemModel> UnavailableShiftTypes { get; set; } = new List<PhraseItemModel>();
        public List<LeaveRecord> Leaves { get; set; } = new List<LeaveRecord>();
    }

    /// <summary>
    /// A day's work of one employee; times are HH:mm of the day (a finish before the start is on
    /// the next day), a missing finish makes the work time invalid.
    /// </summary>
    public class WorkTimeRecord
    {
        public int EmployeeId { get; set; }
        public int ShiftDocketEmployeeId { get; set; }
        public int DayOffset { get; set; }
        public string ShiftType { get; set; }
        public string Depot { get; set; }
        public string Client { get; set; }
        public string Location { get; set; }
        public string WorkType { get; set; }
        public string Start { get; set; }
        public string Finish { get; set; }
        public string BreakStart { get; set; }
        public byte? BreakMinutes { get; set; }
    }

    public class WalletRecord
    {
        public int EmployeeId { get; set; }
        public string Name { get; set; }
        public int UploadedDayOffset { get; set; }
    }

    public class EmployeeActions : Actions
    {
        private const string LeaveEntity = "EmployeeUnavailable";
        private const string DateFormat = "dd/MM/yyyy";

        protected override void Register()
        {
            Post<LinkedItem>("Employee", "EmployeeLeaveItems", (ctx, request) =>
            {
                if (request?.Id != ctx.EmployeeId)
                {
                    return Fail("Invalid Employee.");
                }
                var data = Leave(ctx);
                return Ok(data.Leaves.Where(l => l.EmployeeId == ctx.EmployeeId).OrderBy(l => l.StartDate).Select(l => new EmployeeLeaveItem
                {
                    EmployeeUnavailableItem = Item(ctx, l.EmployeeUnavailableId),
                    EmployeeUnavailableId = l.EmployeeUnavailableId,
                    EmployeeId = l.EmployeeId,
                    UnavailableReason = Text(data.UnavailableReasons, l.UnavailableReasonId),
                    UnavailableShiftType = Text(data.UnavailableShiftTypes, l.UnavailableShiftTypeId),
                    StartDate = l.StartDate,
                    StartShiftType = Text(data.ShiftTypes, l.StartShiftTypeId),
                    FinishDate = l.FinishDate,
                    FinishShiftType = Text(data.ShiftTypes, l.FinishShiftTypeId),
                    Comments = l.Comments,
                    LeaveStatus = l.LeaveStatus
                }).ToList());
            });

            Post<LinkedItem>("Employee", "EmployeeLeaveEntryModel", (ctx, request) =>
            {
                var data = Leave(ctx);
                var model = new EmployeeLeaveEntryModel
                {
                    EmployeeId = ctx.EmployeeId,
                    UnavailableReasons = data.UnavailableReasons,
                    ShiftTypes = data.ShiftTypes,
                    UnavailableShiftTypes = data.UnavailableShiftTypes
                };
                if (request?.Id != null)
                {
                    var leave = Find(ctx, data, request);
                    if (leave == null)
                    {
                        return Fail("Invalid leave request.");
                    }
                    model.EmployeeUnavailableId = leave.EmployeeUnavailableId;
                    model.UnavailableReasonId = leave.UnavailableReasonId;
                    model.UnavailableShiftTypeId = leave.UnavailableShiftTypeId;
                    model.StartDate = leave.StartDate;
                    model.StartShiftTypeId = leave.StartShiftTypeId;
                    model.FinishDate = leave.FinishDate;
                    model.FinishShiftTypeId = leave.FinishShiftTypeId;
                    model.Comments = leave.Comments;
                    model.LeaveStatus = leave.LeaveStatus;
                }
                return Ok(model);
            });

            Post<EmployeeLeaveRequest>("Employee", "SaveEmployeeLeave", (ctx, request) =>
            {
                var data = Leave(ctx);
                if (request == null || request.EmployeeId != ctx.EmployeeId)
                {
                    return Fail("Invalid Employee.");
                }
                var start = ParseDate(request.LeaveStartDate);
                var finish = ParseDate(request.LeaveFinishDate);
                if (start == null || finish == null)
                {
                    return Fail("Invalid leave dates.");
                }
                if (finish < start)
                {
                    return Fail("Finish Date must be greater than or equal to Start Date.");
                }
                if (Text(data.UnavailableReasons, request.UnavailableReasonId) == null || Text(data.UnavailableShiftTypes, request.UnavailableShiftTypeId) == null
                    || Text(data.ShiftTypes, request.StartShiftTypeId) == null || Text(data.ShiftTypes, request.FinishShiftTypeId) == null)
                {
                    return Fail("Invalid leave details.");
                }
                LeaveRecord leave;
                if (request.EmployeeUnavailableId.HasValue)
                {
                    leave = data.Leaves.FirstOrDefault(l => l.EmployeeUnavailableId == request.EmployeeUnavailableId && l.EmployeeId == ctx.EmployeeId);
                    if (leave == null || leave.LeaveStatus != "Requested")
                    {
                        return Fail("Only a requested leave can be changed.");
                    }
                }
                else
                {
                    leave = new LeaveRecord
                    {
                        EmployeeUnavailableId = data.Leaves.Select(l => l.EmployeeUnavailableId).DefaultIfEmpty(800).Max() + 1,
                        EmployeeId = ctx.EmployeeId,
                        LeaveStatus = "Requested"
                    };
                    data.Leaves.Add(leave);
                }
                leave.UnavailableReasonId = request.UnavailableReasonId;
                leave.UnavailableShiftTypeId = request.UnavailableShiftTypeId;
                leave.StartDate = start;
                leave.StartShiftTypeId = request.StartShiftTypeId;
                leave.FinishDate = finish;
                leave.FinishShiftTypeId = request.FinishShiftTypeId;
                leave.Comments = request.Comments;
                return Ok(true);
            });

            Post<LinkedItem>("Employee", "DeleteEmployeeLeave", (ctx, request) =>
            {
                var data = Leave(ctx);
                var leave = Find(ctx, data, request);
                if (leave == null || leave.LeaveStatus != "Requested")
                {
                    return Fail("Only a requested leave can be deleted.");
                }
                data.Leaves.Remove(leave);
                return Ok(true);
            });

            Post<EmployeeWorkTimeRequest>("Employee", "EmployeeWorkTimes", (ctx, request) =>
            {
                var day = ParseDate(request?.WorkDate);
                if (day == null)
                {
                    return Fail("Invalid work date.");
                }
                var items = ctx.Data<List<WorkTimeRecord>>("WorkTimes")
                    .Where(w => w.EmployeeId == ctx.EmployeeId && DateTime.Today.AddDays(w.DayOffset) == day)
                    .Select(w => WorkTime(w, day.Value))
                    .ToList();
                return Ok(new EmployeeWorkTimeModel { EmployeeWorkTimeItems = items });
            });

            Post<object>("Employee", "EmployeeDocumentWallet", (ctx, request) => Ok(new EmployeeDocumentWalletModel
            {
                Documents = ctx.Data<List<WalletRecord>>("Wallet").Where(w => w.EmployeeId == ctx.EmployeeId).Select(w => new DocumentItem
                {
                    Document = new LinkedItem { Entity = "EmployeeDocument", Name = w.Name },
                    Name = w.Name,
                    FileSize = new FileInfo(WalletFile(w.Name)).Length,
                    UploadedDateTime = DateTime.Today.AddDays(w.UploadedDayOffset).AddHours(9).ToString(Constants.DefaultDateTimeFormat, CultureInfo.InvariantCulture)
                }).ToList()
            }));

            Post<DownloadDocumentRequest>("Employee", "DownloadEmployeeWalletDocument", (ctx, request) =>
            {
                var document = ctx.Data<List<WalletRecord>>("Wallet").FirstOrDefault(w => w.EmployeeId == ctx.EmployeeId && w.Name == request?.DocumentName);
                if (document == null)
                {
                    return Fail("Invalid document. Document does not exist.");
                }
                return Ok(File.ReadAllBytes(WalletFile(document.Name)));
            });
        }

        /// <summary>
        /// The company's leave data, the seed's day offsets turned into dates on first use.
        /// </summary>
        private static LeaveData Leave(Context ctx)
        {
            var data = ctx.Data<LeaveData>("Leave");
            foreach (var leave in data.Leaves.Where(l => l.StartDate == null))
            {
                leave.StartDate = DateTime.Today.AddDays(leave.StartDayOffset);
                leave.FinishDate = DateTime.Today.AddDays(leave.FinishDayOffset);
            }
            return data;
        }

        /// <summary>
        /// The signed-in employee's leave that a signed link points at, else null.
        /// </summary>
        private static LeaveRecord Find(Context ctx, LeaveData data, LinkedItem item)
        {
            if (item?.Id == null || item.Entity != LeaveEntity || item.Signature != Sign(ctx, item.Id.Value))
            {
                return null;
            }
            return data.Leaves.FirstOrDefault(l => l.EmployeeUnavailableId == item.Id && l.EmployeeId == ctx.EmployeeId);
        }

        private static LinkedItem Item(Context ctx, int id) => new LinkedItem { Id = id, Entity = LeaveEntity, Signature = Sign(ctx, id) };

        /// <summary>
        /// A record's signature: base64 of a hash of company, entity and id (holds '+', '/', '=').
        /// </summary>
        private static string Sign(Context ctx, int id) => Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes($"{ctx.Company.Code}:{LeaveEntity}:{id}")));

        private static string Text(List<PhraseItemModel> items, int id) => items.FirstOrDefault(i => i.Id == id)?.Text;

        private static DateTime? ParseDate(string text) =>
            DateTime.TryParseExact(text, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : (DateTime?)null;

        private static EmployeeWorkTimeItem WorkTime(WorkTimeRecord w, DateTime day)
        {
            DateTime? at(string time) => time == null ? (DateTime?)null : day.Add(TimeSpan.ParseExact(time, @"hh\:mm", CultureInfo.InvariantCulture));
            string text(DateTime? time) => time?.ToString(Constants.DefaultDateTimeFormat, CultureInfo.InvariantCulture);
            var start = at(w.Start);
            var finish = at(w.Finish);
            if (finish <= start)
            {
                finish = finish.Value.AddDays(1);
            }
            var breakStart = at(w.BreakStart);
            if (breakStart < start)
            {
                breakStart = breakStart.Value.AddDays(1);
            }
            var item = new EmployeeWorkTimeItem
            {
                ShiftDocketEmployee = new LinkedItem { Id = w.ShiftDocketEmployeeId, Entity = "ShiftDocketEmployee" },
                ShiftDate = day.ToString(DateFormat, CultureInfo.InvariantCulture),
                ShiftType = w.ShiftType,
                Depot = w.Depot,
                Client = w.Client,
                Location = w.Location,
                WorkType = w.WorkType,
                StartDateTime = text(start),
                FinishDateTime = text(finish),
                BreakStartDateTime = text(breakStart),
                BreakMinutes = w.BreakMinutes
            };
            var minutes = (finish - start)?.TotalMinutes - (w.BreakMinutes ?? 0);
            if (minutes == null || minutes < 0)
            {
                item.WorkTimeError = minutes == null ? "The finish time has not been entered." : "The break is longer than the shift.";
                return item;
            }
            item.ValidWorkTimes = true;
            item.WorkHours = Math.Floor(minutes.Value / 60);
            item.WorkMinutes = minutes.Value % 60;
            return item;
        }

        private static string WalletFile(string name) => Path.Combine(AppContext.BaseDirectory, "Data", "Files", Path.GetFileName(name));
    }
}
