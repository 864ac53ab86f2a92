/*
 * Covers the shift list pages: upcoming shifts, confirming or declining one, opening its details,
 * linked shifts, and the day-by-day past shifts. Each test builds its own TestPhone and disposes
 * it with a using declaration. Entries exposes the server's ShiftEmployees list. Tests change rows
 * in it and then refresh, push or reopen a page to see the reload. WatchNavigation records the
 * routes Shell is asked to visit, so a test can check the route and query a tap produced even when
 * the page itself is not asserted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorraNor.ViewModels.Shift;
using RennoNiaServer;
using Xamarin.Forms;
using Xunit;

namespace DorraNor.Tests
{
    /// <summary>
    /// The shifts issue's jobs: upcoming shifts, confirm / decline, open a shift, linked shifts,
    /// past shifts.
    /// </summary>
    public class ShiftListTests
    {
        /// <summary>
        /// The rows are matched by ShiftEmployeeID. Employee 12 is the signed-in user, so removing
        /// that employee's rows empties the upcoming list.
        /// </summary>
        static List<ShiftEntry> Entries(TestPhone test) => test.Server.Store.Data<List<ShiftEntry>>("acme", "ShiftEmployees");

        /// <summary>
        /// Records the routes (with their queries) that Shell is asked to go to.
        /// </summary>
        static Func<string, bool> WatchNavigation()
        {
            // The list is captured by the handler and by the returned predicate; the handler stays
            // attached to Shell.Current for the rest of the test.
            var asked = new List<string>();
            Shell.Current.Navigating += (s, e) => asked.Add(e.Target.Location.OriginalString);
            // The check is a substring match made when the predicate is called, so it sees every
            // navigation since the watch began, and it accepts routes with extra query parts.
            return route => asked.Any(a => a.Contains(route));
        }

        [Fact]
        public void UpcomingShiftsListTheEmployeesShiftsFromTodayAndReloadOnRefreshAndPush()
        {
            using var test = new TestPhone();

            // LogIn returns the first screen, which is the upcoming list.
            var screen = test.LogIn();

            Assert.Contains("# Shifts", screen);
            Assert.Contains("Tabs: Shifts* | ", screen);
            // The rows are ordered Metro Roads, then City Council, then Harbour Works.
            Assert.True(screen.IndexOf("Metro Roads") < screen.IndexOf("City Council") && screen.IndexOf("City Council") < screen.IndexOf("Harbour Works"));
            Assert.Contains("07:00 - 15:30", screen);
            // Neither the linked shift 103 (Sussex St) nor yesterday's shift (Pitt St) is listed.
            screen = test.Do("tap Harbour Works", "tap City Council");
            Assert.Contains("Start: 06:00 at depot, 07:00 on site", screen);
            Assert.Contains("8.5 Hours", screen);
            Assert.DoesNotContain("Sussex St", screen);
            Assert.DoesNotContain("Pitt St", screen);

            // Entry 1001 is the City Council shift; a push makes the list reload it from the
            // server.
            Entries(test).Single(e => e.ShiftEmployeeID == 1001).Location = "Elizabeth St, Sydney";
            screen = test.Do("push", "tap City Council");
            Assert.Contains("Elizabeth St, Sydney", screen);

            // Removing every entry of employee 12 leaves nothing pending, so a refresh shows the
            // empty text.
            Entries(test).RemoveAll(e => e.EmployeeId == 12);
            screen = test.Do("refresh");
            Assert.Contains("You have no pending shifts.", screen);
            Assert.DoesNotContain("Metro Roads", screen);
        }

        [Fact]
        public void ShiftIsConfirmedOrDeclinedOnlyAfterYes()
        {
            using var test = new TestPhone();
            test.LogIn();
            var entry = Entries(test).Single(e => e.ShiftEmployeeID == 1001);

            var screen = test.Do("tap City Council", "tap Decline");
            Assert.Contains("ALERT Shift Decline", screen);
            // No closes the alert without changing the entry, and the Decline button stays.
            screen = test.Do("answer No");
            Assert.Contains("[Button Decline]", screen);
            Assert.False(entry.Declined);

            // A confirmed entry is also acknowledged and is not declined.
            screen = test.Do("tap Confirm", "answer Yes");
            Assert.Contains("Confirmed", screen);
            Assert.DoesNotContain("[Button Confirm]", screen);
            Assert.True(entry.Confirmed && entry.Acknowledged && !entry.Declined);

            // The answer is kept for the run.
            screen = test.Do("refresh", "tap City Council");
            // The Confirm button stays hidden after a refresh.
            Assert.DoesNotContain("[Button Confirm]", screen);
        }

        [Fact]
        public void ShiftDeclineShowsTheServersRefusalAndKeepsTheRow()
        {
            using var test = new TestPhone();
            test.LogIn();
            var entry = Entries(test).Single(e => e.ShiftEmployeeID == 1001);
            // The shift is cancelled on the server after the list loaded, so the decline is
            // refused with the server's message.
            entry.Cancelled = true;

            var screen = test.Do("tap City Council", "tap Decline", "answer Yes");

            Assert.Contains("The shift has been cancelled.", screen);
            Assert.Contains("[Button Decline]", screen);
            Assert.False(entry.Declined);

            // Once the cancellation is lifted, the next decline succeeds and the old error message
            // is cleared.
            entry.Cancelled = false;
            screen = test.Do("tap Decline", "answer Yes");
            Assert.Contains("Declined", screen);
            Assert.DoesNotContain("The shift has been cancelled.", screen);
            Assert.True(entry.Declined && !entry.Confirmed);
        }

        [Fact]
        public void ShiftOpensItsDetailsFromTheRow()
        {
            using var test = new TestPhone();
            test.LogIn();
            ShiftEmployeeViewModel sent = null;
            var subscriber = new object();
            // The LoadShiftDetails message carries the row's view model; its ids are checked
            // below.
            MessagingCenter.Subscribe<ShiftEmployeeViewModel>(subscriber, "LoadShiftDetails", vm => sent = vm);
            var asked = WatchNavigation();

            // Only a confirmed shift has Details.
            var screen = test.Do("tap City Council");
            Assert.DoesNotContain("[Button Details]", screen);
            screen = test.Do("tap City Council", "tap Metro Roads", "tap Details");
            // The handler is removed so it does not outlive this test's subscriber.
            MessagingCenter.Unsubscribe<ShiftEmployeeViewModel>(subscriber, "LoadShiftDetails");

            // The message carries shift 104 and employee 1004, the same ids as the route.
            Assert.Contains("# Shift Details", screen);            Assert.Equal((104, 1004), (sent.ShiftId, sent.ShiftEmployeeId));
            Assert.True(asked("ShiftDetails?shiftId=104&shiftEmployeeId=1004"));
        }

        [Fact]
        public void LinkedShiftsShowThePrimaryAndItsLinkedShifts()
        {
            using var test = new TestPhone();
            test.LogIn();
            var asked = WatchNavigation();

            var screen = test.Do("tap Metro Roads");
            // Only a shift that has linked shifts offers the button: Metro Roads does not, Harbour
            // Works does.
            Assert.DoesNotContain("[Button Linked Shifts]", screen);
            screen = test.Do("tap Metro Roads", "tap Harbour Works", "tap Linked Shifts");

            Assert.Contains("# Linked Shifts", screen);
            // The newline keeps "Linked Shift" from matching the page title "Linked Shifts".
            Assert.True(screen.IndexOf("Primary Shift") < screen.IndexOf("Hickson Rd") && screen.IndexOf("Hickson Rd") < screen.IndexOf("Linked Shift\n"));
            Assert.Contains("Sussex St, Sydney\n  Team Size\n  2\n  Team Leader(s)\n  John Smith", screen);

            // Entry 1003 is the linked shift; a refresh reloads it.
            Entries(test).Single(e => e.ShiftEmployeeID == 1003).Location = "Market St, Sydney";
            screen = test.Do("refresh");
            Assert.Contains("Market St, Sydney", screen);

            // Details #2 is the linked shift's button, so it routes to shift 103.
            test.Do("tap Details #2");
            Assert.True(asked("ShiftDetails?shiftId=103&shiftEmployeeId=1003"));
        }

        [Fact]
        public void LinkedShiftsOfAnotherEmployeesShiftAreRefused()
        {
            using var test = new TestPhone();
            test.LogIn();
            test.Do("tap Harbour Works", "tap Linked Shifts");
            // Entry 1002 is moved to employee 15, so the primary shift no longer belongs to the
            // signed-in user.
            Entries(test).Single(e => e.ShiftEmployeeID == 1002).EmployeeId = 15;

            var screen = test.Do("refresh");

            Assert.Contains("Shift not found.", screen);
            // The list keeps what it showed.
            Assert.Contains("Sussex St, Sydney", screen);
            // The back button still returns to the shift list after the error.
            screen = test.Do("tap Back to Shift List");
            Assert.Contains("# Shifts", screen);
        }

        [Fact]
        public void PastShiftsShowOneDayAtATimeUpToYesterday()
        {
            using var test = new TestPhone();
            test.LogIn();
            var asked = WatchNavigation();
            var yesterday = DateTime.Today.AddDays(-1);

            var screen = test.Do("tab Past Shifts");

            // The picker starts on yesterday, shown as dd/MM/yyyy.
            Assert.Contains($"[DatePicker dpShiftDate: {yesterday:dd/MM/yyyy}]", screen);
            Assert.Contains("Pitt St, Sydney", screen);
            // Next stops at yesterday, and the picker takes no later day.
            screen = test.Do("tap 󰅂");
            Assert.Contains($"[DatePicker dpShiftDate: {yesterday:dd/MM/yyyy}]", screen);
            // Picking today is rejected before any load.
            screen = test.Do($"pick dpShiftDate {DateTime.Today:yyyy-MM-dd}");
            Assert.StartsWith("[error] the date must be from", screen);

            // The first press back lands two days ago, which has no shifts.
            screen = test.Do("tap 󰅁");
            Assert.Contains("No shifts.", screen);
            // The second press back lands three days ago. That shift's cancellation stamp is one
            // day earlier still, and a cancelled shift has no Details.
            screen = test.Do("tap 󰅁");
            Assert.Contains("Cancelled " + yesterday.AddDays(-3).ToString("dd/MM/yyyy") + " 17:00", screen);
            Assert.Contains("Cancelled by the client: wet weather.", screen);
            Assert.DoesNotContain("[Button Details]", screen);

            // Two presses while the first day's request is out: the list is the second day's.
            test.Do($"pick dpShiftDate {yesterday:yyyy-MM-dd}");
            // The page's view model is taken so that its command can be run twice back to back,
            // without waiting for the first load.
            var pastShifts = (PastShiftListViewModel)test.Phone.CurrentPage.BindingContext;
            pastShifts.PreviousShiftDateCommand.Execute(null);
            pastShifts.PreviousShiftDateCommand.Execute(null);
            Assert.Contains("Cancelled by the client: wet weather.", test.Phone.Screen());

            screen = test.Do($"pick dpShiftDate {yesterday:yyyy-MM-dd}", "tap Details");
            // readOnly carries the bool's ToString form, "False", in the route.
            Assert.True(asked("ShiftDetails?shiftId=90&shiftEmployeeId=900&readOnly=False"));
        }
    }
}
