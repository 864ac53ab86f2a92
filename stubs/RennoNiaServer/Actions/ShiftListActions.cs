// Stands in for the web API's shift list actions (the app's ShiftController: GetShifts,
// ConfirmShiftEmployee, DeclineShiftEmployee, GetLinkedShiftList, PastShiftList): the employees'
// places on shifts (seed section "ShiftEmployees" in Data/shifts.json, dates as days from today),
// with the answers the app sends kept for the run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using RennoNia.Models.Core;
using RennoNia.Models.Shift;

namespace RennoNiaServer
{
    /// <summary>
    /// A seeded place on a shift: the app's model plus whose it is, the day of the shift from
    /// today, the primary shift it is linked to, and the past shift fields (a cancelled shift's
    /// cancellation on the day CancelledDayOffset from today at CancelledTime, HH:mm).
    /// </summary>
    public class ShiftEntry : ShiftEmployeeModel
    {
        public int EmployeeId { get; set; }
        public int DayOffset { get; set; }
        public int? LinkedTo { get; set; }
        public bool Editable { get; set; }
        public int CancelledDayOffset { get; set; }
        public string CancelledTime { get; set; }
        public string CancelledText { get; set; }
    }

    public class ShiftListActions : Actions
    {
        private const string DateFormat = "dd/MM/yyyy";

        protected override void Register()
        {
            Post<ShiftEmployeeRequest>("Shift", "GetShifts", (ctx, request) =>
            {
                var from = Date(request?.RequestedDate, "yyyy-MM-dd");
                if (from == null)
                {
                    return Fail("Invalid requested date.");
                }
                var all = Entries(ctx);
                var shifts = all.Where(e => e.EmployeeId == ctx.EmployeeId)
                    .Where(e => request.IncludeFutureShifts ? ShiftDate(e) >= from : ShiftDate(e) == from)
                    .Where(e => !(request.ExcludeLinkedShifts && e.LinkedTo != null))
                    .OrderBy(e => e.DayOffset).ThenBy(e => e.StartSiteTimeText);
                return Ok(shifts.Select(e => ToModel(e, all)).ToList());
            });
            Post<ShiftEmployeeConfirmationRequest>("Shift", "ConfirmShiftEmployee", (ctx, request) => Answer(ctx, request, true));
            Post<ShiftEmployeeConfirmationRequest>("Shift", "DeclineShiftEmployee", (ctx, request) => Answer(ctx, request, false));
            Post<LinkedShiftListRequest>("Shift", "GetLinkedShiftList", (ctx, request) =>
            {
                var all = Entries(ctx);
                var entry = Own(ctx, request?.ShiftEmployeeId);
                if (entry == null)
                {
                    return Fail("Shift not found.");
                }
                var primary = all.FirstOrDefault(e => e.ShiftEmployeeID == entry.LinkedTo) ?? entry;
                var items = new[] { primary }.Concat(all.Where(e => e.LinkedTo == primary.ShiftEmployeeID)).Select(e =>
                {
                    var team = all.Where(t => t.ShiftID == e.ShiftID).ToList();
                    return new LinkedShiftItem
                    {
                        ShiftEmployeeId = e.ShiftEmployeeID,
                        ShiftId = e.ShiftID,
                        ShiftDate = ShiftDate(e).ToString(DateFormat, CultureInfo.InvariantCulture),
                        Client = e.Client,
                        MeetAtSiteText = e.MeetAtSiteText,
                        MeetingDateText = ShiftDate(e).ToString(DateFormat, CultureInfo.InvariantCulture),
                        Location = e.Location,
                        PrimaryShift = e == primary,
                        LinkedShift = e != primary,
                        ShiftTeamSize = team.Count,
                        ShiftTeamLeaders = string.Join(", ", team.Where(t => t.TeamLeader).Select(t => t.EmployeeName))
                    };
                });
                return Ok(new LinkedShiftListModel { LinkedShifts = items.ToList() });
            });
            Post<PastShiftListRequest>("Shift", "PastShiftList", (ctx, request) =>
            {
                var date = Date(request?.ShiftDate, DateFormat);
                if (date == null || date >= DateTime.Today)
                {
                    return Fail("Invalid shift date. Please select a valid shift date in past.");
                }
                var shifts = Entries(ctx).Where(e => e.EmployeeId == ctx.EmployeeId && ShiftDate(e) == date).Select(e => new PastShiftItem
                {
                    Shift = new LinkedItem { Id = e.ShiftID, Name = e.Client, Entity = "Shift" },
                    ShiftEmployee = new LinkedItem { Id = e.ShiftEmployeeID, Name = e.EmployeeName, Entity = "ShiftEmployee" },
                    Editable = e.Editable,
                    ShiftDate = ShiftDate(e),
                    Cancelled = e.Cancelled,
                    Declined = e.Declined,
                    Confirmed = e.Confirmed,
                    Client = e.Client,
                    MeetAtSiteText = e.MeetAtSiteText,
                    Location = e.Location,
                    CancelledDateTime = e.CancelledTime == null ? null : DateTime.Today.AddDays(e.CancelledDayOffset).ToString(DateFormat, CultureInfo.InvariantCulture) + " " + e.CancelledTime,
                    CancelledText = e.CancelledText
                });
                return Ok(new PastShiftListModel { PastShifts = shifts.ToList() });
            });
        }

        /// <summary>
        /// Keeps the employee's answer; a cancelled shift can no longer be answered.
        /// </summary>
        private static Reply Answer(Context ctx, ShiftEmployeeConfirmationRequest request, bool confirm)
        {
            var entry = Own(ctx, request?.ShiftEmployeeId);
            if (entry == null)
            {
                return Fail("Shift not found.");
            }
            if (entry.Cancelled)
            {
                return Fail("The shift has been cancelled.");
            }
            entry.Confirmed = confirm;
            entry.Declined = !confirm;
            entry.Acknowledged = true;
            return Ok(true);
        }

        private static List<ShiftEntry> Entries(Context ctx) => ctx.Data<List<ShiftEntry>>("ShiftEmployees");

        private static ShiftEntry Own(Context ctx, int? shiftEmployeeId) =>
            Entries(ctx).FirstOrDefault(e => e.ShiftEmployeeID == shiftEmployeeId && e.EmployeeId == ctx.EmployeeId);

        private static DateTime ShiftDate(ShiftEntry e) => DateTime.Today.AddDays(e.DayOffset);

        private static DateTime? Date(string text, string format) =>
            DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : null;

        /// <summary>
        /// The app's model of an entry, with its dates for today and whether shifts are linked to it.
        /// </summary>
        private static ShiftEmployeeModel ToModel(ShiftEntry e, List<ShiftEntry> all)
        {
            var model = JObject.FromObject(e).ToObject<ShiftEmployeeModel>();
            model.ShiftDate = ShiftDate(e).ToString(DateFormat, CultureInfo.InvariantCulture);
            model.SiteStartDate = model.ShiftDate;
            model.DepotStartDate = e.MeetAtSite ? null : model.SiteStartDate;
            model.HasLinkedShifts = all.Any(l => l.LinkedTo == e.ShiftEmployeeID);
            return model;
        }
    }
}
