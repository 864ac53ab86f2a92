/*
 * Drives a simulated phone through the employee screens (leave requests, daily work times, the
 * document wallet and messages) by sending scripted steps such as "tab", "tap", "pick", "type" and
 * "answer" to TestPhone.Do, which returns the rendered screen as text for the assertions to
 * search. Each test builds its own TestPhone and logs in. It then checks both the screen and the
 * server's in-memory "acme" store, and sometimes edits store records directly so the server's data
 * differs from what the phone loaded. The helpers at the top turn day offsets into the date form
 * the pick steps take and the form the pickers show, and count exact occurrences of a text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DorraNor.ApplicationModule;
using RennoNia.Models;
using RennoNia.Models.SMS;
using RennoNiaServer;
using Xamarin.Essentials;
using Xunit;

namespace DorraNor.Tests
{
    /// <summary>
    /// Issue 8's jobs: leave list and entry, work times by day, document wallet and messages.
    /// </summary>
    public class EmployeeAndMessagesTests
    {
        /// <summary>
        /// Gives a date relative to today in the yyyy-MM-dd form that pick steps take, so Day(-1)
        /// is yesterday and Day(32) is 32 days ahead.
        /// </summary>
        static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("yyyy-MM-dd");

        /// <summary>
        /// Gives the same date as the date pickers display it, day first, so a value picked with
        /// Day(0) is checked with Shown(0).
        /// </summary>
        static string Shown(int offset) => DateTime.Today.AddDays(offset).ToString("dd/MM/yyyy");

        /// <summary>
        /// Returns the store's own leave list rather than a copy taken once, so later reads see the
        /// server's changes and edits to its records reach the server the phone talks to.
        /// </summary>
        static List<LeaveRecord> Leaves(TestPhone test) => test.Server.Store.Data<LeaveData>("acme", "Leave").Leaves;

        /// <summary>
        /// Escaping makes texts such as "[Button Edit]" match literally; unescaped, the brackets
        /// would form a regex character class.
        /// </summary>
        static int Count(string screen, string text) => Regex.Matches(screen, Regex.Escape(text)).Count;

        [Fact]
        public void LeaveListOffersEditAndDeleteOnlyForRequestedLeaveAndDeletesAfterConfirming()
        {
            using var test = new TestPhone();
            test.LogIn();

            var screen = test.Do("tab Leave");
            Assert.Contains("Moving house", screen);
            Assert.Contains("Traffic management course", screen);
            Assert.Contains("Family holiday", screen);
            // Only one Edit and one Delete appear among the three listed leaves, because only one
            // of them, 801 (deleted below), is still requested.
            Assert.Equal(1, Count(screen, "[Button Edit]"));
            Assert.Equal(1, Count(screen, "[Button Delete]"));

            // Answering No to the confirmation leaves the row in place; only Yes removes it, both
            // from the screen and from the store.
            screen = test.Do("tap Delete", "answer No");
            Assert.Contains("Family holiday", screen);
            screen = test.Do("tap Delete", "answer Yes");
            Assert.DoesNotContain("Family holiday", screen);
            Assert.DoesNotContain(Leaves(test), l => l.EmployeeUnavailableId == 801);
        }

        [Fact]
        public void LeaveIsInTheMenuOnlyWhenTheProfileAllowsIt()
        {
            using var test = new TestPhone();
            // The default login's profile allows leave, so Leave appears as a menu entry between
            // separators. The roadsafe profile shows Work Times but no Leave anywhere on the
            // screen.
            Assert.Contains("| Leave |", test.LogIn());

            using var other = new TestPhone();
            var screen = other.LogIn("roadsafe", "pwilson", "road123");
            Assert.Contains("Work Times", screen);
            Assert.DoesNotContain("Leave", screen);
        }

        [Fact]
        public void NewLeaveFromTodayIsSavedAndRequestedLeaveCanBeEdited()
        {
            using var test = new TestPhone();
            test.LogIn();

            // An empty date picker shows its placeholder; picking today, the date it holds, still sets it.
            var screen = test.Do("tab Leave", "tap New Leave Request");
            Assert.Contains("[DatePicker Start Date: ]", screen);
            test.Do("pick Reason Sick Leave", "pick Unavailable for Day and Night Shift",
                $"pick Start Date {Day(0)}", "pick Start Shift Night", $"pick Finish Date {Day(32)}", "pick Finish Shift Day", "type Comments Surgery");
            screen = test.Do("tap Save", "answer Yes");
            Assert.Contains("# Leave Requests", screen);
            Assert.Contains("Surgery", screen);
            // 805 is the id the store gives to the new leave.
            var leave = Leaves(test).Single(l => l.EmployeeUnavailableId == 805);
            // The fields are packed into one tuple, with the ids cast to int, so a single
            // assertion reports every field that differs. 12 is the employee the default login
            // belongs to.
            Assert.Equal((12, 2, 3, 2, 1, "Requested"), (leave.EmployeeId, (int)leave.UnavailableReasonId, (int)leave.UnavailableShiftTypeId, (int)leave.StartShiftTypeId, (int)leave.FinishShiftTypeId, leave.LeaveStatus));
            Assert.Equal((DateTime.Today, DateTime.Today.AddDays(32)), (leave.StartDate, leave.FinishDate));

            // The edit link carries the leave's signature, which holds characters a URL must escape.
            screen = test.Do("tap Edit #1");
            Assert.Contains("[Editor Comments: Surgery]", screen);
            Assert.Contains($"[DatePicker Start Date: {Shown(0)}]", screen);
            screen = test.Do("type Comments Knee surgery", "tap Save", "answer Yes");
            Assert.Contains("Knee surgery", screen);
            // The leave object fetched before the edit now holds the new comments, so the server
            // changed the stored record in place rather than replacing it.
            Assert.Equal("Knee surgery", leave.Comments);
            // Five leaves: the four the store starts with plus 805. The edit added no record.
            Assert.Equal(5, Leaves(test).Count);
        }

        [Fact]
        public void LeaveRulesShowTheirErrorsAndSendNothing()
        {
            using var test = new TestPhone();
            test.LogIn();

            test.Do("tab Leave", "tap New Leave Request");
            // Saving an empty form, after confirming, shows every required-field message together
            // on the same screen.
            var screen = test.Do("tap Save", "answer Yes");
            foreach (var error in new[] { "A Reason is required.", "Unavailable Shifts are required.", "A Start Date is required.", "A Start Shift is required.",
                "A Finish Date is required.", "A Finish Shift is required.", "Comments required." })
            {
                Assert.Contains(error, screen);
            }

            // Day or night alone sets and locks both shifts; day and night frees them.
            screen = test.Do("pick Unavailable for Night Shift");
            Assert.Contains("[Picker Start Shift: Night] (disabled)", screen);
            Assert.Contains("[Picker Finish Shift: Night] (disabled)", screen);
            screen = test.Do("pick Unavailable for Day and Night Shift");
            // Here the start shift is followed by a newline rather than " (disabled)", so it keeps
            // Night but can be changed again.
            Assert.Contains("[Picker Start Shift: Night]\n", screen);

            // A finish date one day before the start passes the required checks but fails the
            // range rule.
            test.Do("pick Reason Annual Leave", $"pick Start Date {Day(10)}", $"pick Finish Date {Day(9)}", "type Comments Trip");
            screen = test.Do("tap Save", "answer Yes");
            Assert.Contains("Finish Date must be greater than or equal to Start Date.", screen);
            // The singular heading followed by a newline shows the form is still open rather than
            // the "Leave Requests" list. The store keeps its four leaves.
            Assert.Contains("# Leave Request\n", screen);
            Assert.Equal(4, Leaves(test).Count);
        }

        [Fact]
        public void LeaveTheServerRefusesStaysOpenWithTheServersMessage()
        {
            using var test = new TestPhone();
            test.LogIn();

            test.Do("tab Leave", "tap Edit", "type Comments Family holiday at the coast");
            // Approving the record in the store after the form has opened makes the server, not
            // the form, refuse the save. The page stays open with the server's message, and the
            // stored comments are unchanged.
            Leaves(test).Single(l => l.EmployeeUnavailableId == 801).LeaveStatus = "Approved";
            var screen = test.Do("tap Save", "answer Yes");
            Assert.Contains("# Leave Request\n", screen);
            Assert.Contains("Only a requested leave can be changed.", screen);
            Assert.Equal("Family holiday", Leaves(test).Single(l => l.EmployeeUnavailableId == 801).Comments);
        }

        [Fact]
        public void WorkTimesShowOneDayAtATimeUpToYesterday()
        {
            using var test = new TestPhone();
            test.LogIn();

            var screen = test.Do("tab Work Times");
            // The page opens on yesterday, the latest day allowed. Next does not move past it, and
            // picking today returns an error instead of a screen.
            Assert.Contains($"[DatePicker dpShiftDate: {Shown(-1)}]", screen);
            Assert.Contains("City Council", screen);
            Assert.Contains("8 Hours 15 Minutes", screen);

            screen = test.Do("tap Next");
            Assert.Contains($"[DatePicker dpShiftDate: {Shown(-1)}]", screen);
            Assert.StartsWith("[error] the date must be", test.Do($"pick dpShiftDate {Day(0)}"));

            screen = test.Do("tap Previous");
            Assert.Contains($"[DatePicker dpShiftDate: {Shown(-2)}]", screen);
            Assert.DoesNotContain("Depot", screen);

            // Presses while the first day's request is out: the list is the last day's.
            var workTimes = (DorraNor.ViewModels.Employee.EmployeeWorkTimeViewModel)test.Phone.CurrentPage.BindingContext;
            // Starting from Shown(-2), three presses reach five days ago, the day whose entry is
            // Water Board. The presses run with no rendering in between, so Screen() is what lets
            // the replies arrive before the list is read.
            for (var i = 0; i < 3; i++)
            {
                workTimes.PreviousShiftDateCommand.Execute(null);
            }
            Assert.Contains("Water Board", test.Phone.Screen());
        }

        [Fact]
        public void WorkTimeWithoutFinishShowsItsErrorInPlaceOfTheHours()
        {
            using var test = new TestPhone();
            test.LogIn();

            // Five days ago holds an entry with no finish time, and its error takes the place of
            // the hours line.
            var screen = test.Do("tab Work Times", $"pick dpShiftDate {Day(-5)}");
            Assert.Contains("Water Board", screen);
            Assert.Contains("The finish time has not been entered.", screen);
            Assert.DoesNotContain("Worked Hours", screen);
        }

        [Fact]
        public void WalletDocumentsOpenInTheViewersOrInAnotherApp()
        {
            using var test = new TestPhone();
            test.LogIn();

            var screen = test.Do("tab Document Wallet");
            Assert.Contains("WhiteCard.pdf", screen);
            Assert.Contains("TrafficControlTicket.png", screen);

            // "tap View" opens the first document and "tap View #2" the second. The PDF opens in
            // the document viewer and the PNG in the Image Viewer.
            Assert.Contains("PDF: 1 page", test.Do("tap View"));
            screen = test.Do("back", "tap View #2");
            Assert.Contains("# Image Viewer", screen);
            Assert.Contains("TrafficControlTicket.png", screen);

            test.Do("back", "tap Open in app #2");
            // "Open in app" passes the cached copy's path to the launcher, and StubLog records
            // that path.
            Assert.Contains(StubLog.Opened, l => l.EndsWith("/cache/TrafficControlTicket.png"));
        }

        [Fact]
        public void WalletReusesDownloadedDocumentsOfflineAndReportsMissingOnes()
        {
            using var test = new TestPhone();
            test.LogIn();
            // Viewing the PDF once downloads it into the cache. The PNG is never viewed here, so
            // it has no cached copy.
            test.Do("tab Document Wallet", "tap View", "back");

            // Gone from the server: online neither opens, offline the downloaded one opens from the cache.
            test.Server.Store.Data<List<WalletRecord>>("acme", "Wallet").RemoveAll(w => w.EmployeeId == 12);
            var screen = test.Do("tap View #2");
            Assert.Contains("# Document Wallet", screen);
            Assert.Contains("Invalid document. Document does not exist.", screen);
            Assert.Contains("Invalid document. Document does not exist.", test.Do("tap View"));
            // Turning off the stub network through settings is the only change between the failing
            // tap View and the working one.
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("StubNetworkOff", "true");
            Assert.Contains("PDF: 1 page", test.Do("tap View"));
        }

        [Fact]
        public void MessagesListNewestFirstAndRefreshWhenPulled()
        {
            using var test = new TestPhone();
            test.LogIn();

            var screen = test.Do("tab Messages");
            // IndexOf gives each text's position. No position may be -1 (every text was found),
            // and the list must already be ascending, so the texts appear in this order.
            var order = new[] { "Toolbox meeting", "New shift tomorrow", "cancelled by the client" }.Select(t => screen.IndexOf(t)).ToList();
            Assert.DoesNotContain(-1, order);
            Assert.Equal(order.OrderBy(i => i), order);
            Assert.Contains("Shift Cancellation", screen);
            Assert.DoesNotContain("first aid", screen);

            // A message added to the store after the list loaded appears only once the refresh
            // reloads the list.
            test.Server.Store.Data<List<SMSRecord>>("acme", "SMS").Add(new SMSRecord { SMSId = 906, EmployeeId = 12, Time = "00:20", MessageType = "General", SMS = "Depot closed on Monday." });
            Assert.Contains("Depot closed on Monday.", test.Do("refresh"));
        }

        [Fact]
        public void AcknowledgeSMSAcknowledgesOnceAndOnlyTheEmployeesOwn()
        {
            using var test = new TestPhone();
            test.LogIn();
            // Calls the SMS controller directly instead of going through a page.
            var sms = new ApplicationContext().smsController;
            // Turns the callback API into a return value. The callback stores the result, and
            // Screen() is called before reply is read so that the callback has run.
            GenericScriptResult<AcknowledgeSMSResponse> Acknowledge(int id)
            {
                GenericScriptResult<AcknowledgeSMSResponse> reply = null;
                sms.AcknowledgeSMS(new AcknowledgeSMSRequest { SMSId = id }, (result, error) => reply = result);
                test.Phone.Screen();
                return reply;
            }

            var first = Acknowledge(901);
            Assert.True(first.IsSuccess && first.Model.Acknowledged);
            Assert.Equal("Message acknowledged.", first.Model.Message);
            Assert.True(test.Server.Store.Data<List<SMSRecord>>("acme", "SMS").Single(s => s.SMSId == 901).Acknowledged);
            // A second acknowledgement of 901 still returns a model; only its message changes.
            Assert.Equal("Message already acknowledged.", Acknowledge(901).Model.Message);

            // 904 is refused as not the employee's own: IsSuccess is false, and the reason is
            // carried in ScriptException rather than in Model.
            var other = Acknowledge(904);
            Assert.False(other.IsSuccess);
            Assert.Equal("Invalid message.", other.ScriptException.Message);
        }
    }
}
