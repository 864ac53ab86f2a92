/*
 * Exercises the docket pages on top of the shift details page: creating a docket, editing and
 * saving it, approving it, and the server checks that can stop each step. xUnit makes a new
 * instance of the class for every test, so each test gets a fresh TestPhone in the test field and
 * Dispose releases it afterwards. OpenDocket creates the docket straight in the server store, lets
 * the test change server data, and only then navigates, so the page loads the changed state. Later
 * edits to the returned StoredDocket or to Checklists() stand in for another phone working at the
 * same time. Docket() reads the stored docket back to check what a save or an approval wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using RennoNia.Models.Shift;
using RennoNia.Models.Shift.Docket;
using RennoNiaServer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace DorraNor.Tests
{
    /// <summary>
    /// The docket issue's jobs: fill in and save a docket, approve it with the supervisor's signature;
    /// the checks the server works out from the shift, a take-over, a past shift's docket.
    /// </summary>
    public class ShiftDocketTests : IDisposable
    {
        // The docket page's tab buttons show icon glyphs.
        const string EmployeesTab = "tap \uDB80\uDC0E", VehiclesTab = "tap \uDB85\uDCED", ArrowBoardsTab = "tap \uDB81\uDE0D", AfterCaresTab = "tap \uDB82\uDE24", SignOffTab = "tap \uDB80\uDFEB";
        /// <summary>
        /// This is the full text of the sign-off tab's button; Do matches the button by this label.
        /// </summary>
        const string ReadyForSupervisor = "tap Click Here When Ready for the Site Supervisor to Approve the Docket";
        // The edit icon of a row in the shift's checklists.
        const string EditChecklist = "tap \uDB80\uDFEB";

        /// <summary>
        /// This phone lives for one test; every helper below works through it and assumes LogIn has
        /// not yet been called.
        /// </summary>
        readonly TestPhone test = new TestPhone();

        public void Dispose()
        {
            test.Dispose();
        }

        /// <summary>
        /// Signs in, makes shift 104's docket as John Smith on the server (changed there first when
        /// change is given) and opens it on the ShiftDocket route.
        /// </summary>
        DocketActions.StoredDocket OpenDocket(Action<DocketActions.StoredDocket> change = null, string route = "ShiftDocket?shiftDocketId=")
        {
            // The login must come before the docket is created, and both must come before the
            // navigation.
            test.LogIn();
            // This creates the docket for shift 104 with employee 12 as its creator.
            var docket = DocketActions.CreateDocket(test.Server.Store, "acme", 104, 12);
            // The change runs before navigation, so the page's first load already sees it; a null
            // change is skipped.
            change?.Invoke(docket);
            // The route ends in "=", so the docket id is appended as the query value.
            // SigningOffNeedsTheNameAndANonEmptySignature passes the approval page's route
            // instead.
            MainQueue.Post(() => Shell.Current.GoToAsync(route + docket.ShiftDocketId));
            test.Phone.Screen();
            return docket;
        }

        string OpenShiftDetails(string query)
        {
            test.LogIn();
            // The query is appended after the fixed ids, so a caller's extra part must start with
            // "&", as in "&readOnly=true".
            MainQueue.Post(() => Shell.Current.GoToAsync("ShiftDetails?shiftId=104&shiftEmployeeId=1004" + query));
            return test.Phone.Screen();
        }

        /// <summary>
        /// The id defaults to DocketActions.FirstDocketId; an id that is not stored throws
        /// KeyNotFoundException.
        /// </summary>
        DocketActions.StoredDocket Docket(int id = DocketActions.FirstDocketId) => test.Server.Store.Data<Dictionary<int, DocketActions.StoredDocket>>("acme", "Dockets")[id];

        List<ShiftChecklist> Checklists() => test.Server.Store.Data<List<ShiftChecklist>>("acme", "ShiftChecklists");

        [Fact]
        public void DocketIsCreatedFromShiftDetailsAfterTheMandatoryChecklistsWarning()
        {
            OpenShiftDetails("");

            // Go to Docket does not create anything yet: it first lists the mandatory checklists
            // in an alert.
            var screen = test.Do("tap Go to Docket");
            Assert.Contains("ALERT Add Docket: The following Checklists are mandatory:", screen);
            Assert.Contains("Vehicle Pre-Start (Driver: John Smith)", screen);
            screen = test.Do("answer Continue to Docket");

            Assert.Contains("# Shift Docket", screen);
            Assert.Contains("Metro Roads - Parramatta Rd, Annandale", screen);
            // The docket exists only after the Continue answer, and it is credited to employee 12.
            Assert.Equal(12, Docket().CreatedByEmployeeId);
            screen = test.Do("back");
            // Going back reloads the details, which now find the docket and offer Edit Docket
            // instead of Go to Docket.
            Assert.Contains("[Button Edit Docket]", screen);
            Assert.DoesNotContain("Go to Docket", screen);
        }

        [Fact]
        public void DocketMadeFirstByAnotherTeamMemberIsReportedAndTheDetailsReload()
        {
            OpenShiftDetails("");
            // Employee 15 creates the shift's docket after the details loaded, so the phone still
            // offers Go to Docket and its create request collides.
            DocketActions.CreateDocket(test.Server.Store, "acme", 104, 15);

            var screen = test.Do("tap Go to Docket", "answer Continue to Docket");
            Assert.Contains("ALERT Docket has already been created by another team member.", screen);
            screen = test.Do("answer Ok");

            Assert.Contains("# Shift Details", screen);
            Assert.DoesNotContain("Go to Docket", screen);
            // Assert.Single checks that no second docket was made for shift 104, and that the one
            // there is employee 15's.
            Assert.Equal(15, Assert.Single(DocketActions.Dockets(test.Server.Store, "acme").Values, d => d.ShiftId == 104).CreatedByEmployeeId);
        }

        [Fact]
        public void DocketIsViewedReadOnlyFromShiftDetails()
        {
            // The docket exists before the page loads, and readOnly=true makes the page offer View
            // Docket.
            DocketActions.CreateDocket(test.Server.Store, "acme", 104, 12);
            OpenShiftDetails("&readOnly=true");

            var screen = test.Do("tap View Docket");

            Assert.Contains("# Docket", screen);
            Assert.Contains("Sam Taylor", screen);
            Assert.Contains("AB-07", screen);
            // The read-only view shows the docket's team and equipment but no sign-off or approval
            // controls.
            Assert.DoesNotContain("Supervisor Sign Off", screen);
            Assert.DoesNotContain("Approve Docket", screen);
        }

        [Fact]
        public void FilledInDocketIsSavedAndTheAppGoesBackToTheShifts()
        {
            var docket = OpenDocket();

            // Copy Times pushes the 07:00 start to every employee row. Yes answers the vehicle's
            // roof-mounted arrow board question. Add to After Care copies the arrow board into
            // after cares before a manual Cones row with quantity 3 is added.
            test.Do("type Docket Number D-55", "type Comment All good", EmployeesTab, "pick Start Time 07:00", "tap Copy Times to Employees Below",
                VehiclesTab, "tap Yes", ArrowBoardsTab, "tap Add to After Care", AfterCaresTab, "tap Add New After Care", "pick Equipment Cones", "type Qty 3");
            var screen = test.Do("tap Save and Return to Shift List");

            Assert.DoesNotContain("# Shift Docket", screen);
            // A single page on the navigation stack means the save returned to the root shift
            // list.
            Assert.Single(test.Phone.CurrentPage.Navigation.NavigationStack);
            // docket is the server's own stored object, so these asserts read exactly what the
            // save wrote.
            Assert.Equal("D-55", docket.DocketNumber);
            Assert.Equal("All good", docket.Comment);
            // Start times are stored as a date followed by " 07:00:00".
            Assert.All(docket.Employees, e => Assert.EndsWith(" 07:00:00", e.StartDateTime));
            Assert.True(docket.Vehicles[0].RoofMountedArrowBoardUsed);
            // The copied arrow board comes first, as "Solar arrow board - AB-07" with quantity 1,
            // followed by the manual Cones row with quantity 3.
            Assert.Equal(new[] { "Solar arrow board - AB-07 x1", "Cones x3" }, docket.AfterCares.Select(a => $"{a.Equipment} x{a.Quantity}"));
        }

        [Fact]
        public void ReadyDocketWaitsForTheOpenChecklistThenIsApprovedWithTheSupervisorsSignature()
        {
            // John Smith, a driver, has submitted his Vehicle Pre-Start; his Site Safety Check (501) is still open.
            var docket = DocketActions.CreateDocket(test.Server.Store, "acme", 104, 12);
            Checklists().Add(new ShiftChecklist { ChecklistId = 550, ChecklistTemplateId = 51, ShiftId = 104, CreatedByEmployeeId = 12, StartDateTime = "14/12/2026 06:00:00", FinishDateTime = "14/12/2026 06:10:00" });
            OpenShiftDetails("");

            // The vehicle's Yes answer is given first; otherwise the vehicle check would raise its
            // own alert before the checklist check is reached.
            var screen = test.Do("tap Edit Docket", VehiclesTab, "tap Yes", SignOffTab, ReadyForSupervisor);
            Assert.Contains("ALERT Incomplete Checklists: Docket can't be approved. Please complete all checklists on the shift before approving docket.", screen);
            // Submitting John Smith's open Site Safety Check through its edit icon clears the only
            // incomplete checklist.
            test.Do("answer Ok", "back", "tap Checklists", EditChecklist, "type Site contact name Jane Citizen", "tap Submit");
            // The details are reopened before the docket so that the new checklist state is
            // loaded; the arrow board answer must be given again on the fresh page.
            screen = test.Do("tap Details", "tap Edit Docket", VehiclesTab, "tap Yes", SignOffTab, ReadyForSupervisor);
            Assert.Contains("# Docket Approval", screen);
            Assert.Contains("7 hrs 30 mins", screen);
            test.Do("type Approved By Tom Baker", "sign Signature", "tap Approve Docket");
            screen = test.Do("answer Yes");

            Assert.Contains("Approved By\nTom Baker", screen);
            Assert.DoesNotContain("[Button Approve Docket]", screen);
            Assert.True(docket.Approved);
            Assert.Equal("Tom Baker", docket.ApprovedBy);
            // The stored signature starts with the PNG file signature bytes 0x89 'P' 'N' 'G'.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, docket.Approval.Signature.Take(4));
            test.Do("tap Return to Shift List");
            // Return to Shift List pops back to a single page on the navigation stack.
            Assert.Single(test.Phone.CurrentPage.Navigation.NavigationStack);
        }

        [Fact]
        public void InvalidTimesAndAfterCareStopTheSave()
        {
            var docket = OpenDocket();
            // The RowVersion array is kept so that Assert.Same can later show that no save
            // replaced it.
            var stamp = docket.RowVersion;

            // A 06:00 finish is before the start time, and it is flagged on the row as soon as it
            // is picked.
            var screen = test.Do(EmployeesTab, "pick Finish Time 06:00");
            Assert.Contains("Finish time must be after the start time.", screen);
            // A new after-care row left empty has no equipment, so it is invalid.
            test.Do(AfterCaresTab, "tap Add New After Care");
            screen = test.Do("tap Save and Return to Shift List");

            // One alert lists each invalid section on a line of its own.
            Assert.Contains("ALERT Invalid Data: Please correct invalid employee details.\nPlease correct invalid after care details.", screen);
            screen = test.Do("answer Ok");
            Assert.Contains("Equipment is required.", screen);
            Assert.Contains("# Shift Docket", screen);
            // The same array reference means the server never received a save.
            Assert.Same(stamp, docket.RowVersion);
        }

        [Fact]
        public void RefusedSaveShowsWhyAndAConcurrentChangeReloads()
        {
            var docket = OpenDocket();

            // This changes the docket on the server and gives it a new RowVersion, so the phone's
            // copy is stale when it saves.
            docket.DocketNumber = "X-1";
            docket.RowVersion = new byte[] { 9 };
            var screen = test.Do("type Comment Mine", "tap Save and Return to Shift List");
            Assert.Contains("ALERT Concurrency Error: The docket was changed by someone else", screen);
            screen = test.Do("answer Ok");
            // After Ok the page reloads the server's copy, showing X-1 and dropping the typed
            // comment, which was never stored.
            Assert.Contains("[Entry Docket Number: X-1]", screen);
            Assert.Null(docket.Comment);

            // Once the docket is approved on the server, a save is refused with a message and the
            // page stays open.
            docket.Approved = true;
            screen = test.Do("tap Save and Return to Shift List");
            Assert.Contains("This docket has already been approved.", screen);
            Assert.Contains("# Shift Docket", screen);
        }

        [Fact]
        public void ApprovalWaitsForTheArrowBoardAnswerAndThePermitDeactivation()
        {
            // The change gives shift 104 an activated permit with no deactivation before the
            // docket page loads.
            OpenDocket(_ => test.Server.Store.Data<Dictionary<int, ShiftDetailsSeed>>("acme", "ShiftDetails")[104].PermitActivation = new ShiftPermitRequest { ShiftId = 104, ActionDateTime = "14/12/2026 06:00:00" });

            // The vehicle's arrow board question is still unanswered, so vehicle validation fails
            // before the permit is checked.
            var screen = test.Do(SignOffTab, ReadyForSupervisor);
            Assert.Contains("ALERT Invalid Data: Please correct invalid vehicle details.", screen);
            screen = test.Do("answer Ok", VehiclesTab);
            Assert.Contains("Please select Yes or No.", screen);
            screen = test.Do("tap Yes", SignOffTab, ReadyForSupervisor);

            // With the vehicle answered, the still active permit is what blocks the approval.
            Assert.Contains("ALERT Road Occupancy Licence: Docket Approval cannot start until the Road Occupancy Licence has been Deactivated.", screen);
            Assert.Contains("# Shift Docket", test.Do("answer Ok"));
        }

        [Fact]
        public void MissingDriverChecklistBlocksApprovalUnlessTheDriverIsANoShow()
        {
            // Mei Chen has submitted her Vehicle Pre-Start (502); John Smith, the other driver, has
            // not, and his open Site Safety Check (501) is gone.
            var docket = OpenDocket(_ => Checklists().RemoveAll(c => c.ChecklistId == 501));

            // No is a valid answer to the arrow board question, so only the missing driver
            // checklist blocks the approval.
            var screen = test.Do(VehiclesTab, "tap No", SignOffTab, ReadyForSupervisor);
            Assert.Contains("ALERT Missing Mandatory Checklists: Docket can’t be approved.", screen);
            Assert.Contains("Vehicle Pre-Start (Driver: John Smith)", screen);
            // Marking the first employee, John Smith, as No Show removes his driver checklist from
            // the mandatory list.
            screen = test.Do("answer Ok", EmployeesTab, "tap No Show #1", SignOffTab, ReadyForSupervisor);

            Assert.Contains("# Docket Approval", screen);
            Assert.Contains("John Smith\n  No Show", screen);
            Assert.True(docket.Employees[0].NoShow);
            // The earlier No answer is saved as false.
            Assert.False(docket.Vehicles[0].RoofMountedArrowBoardUsed);
        }

        [Fact]
        public void ARequiredTemplateWithoutASubmittedChecklistBlocksApproval()
        {
            // Sam Taylor's submitted Site Safety Check (504) and John Smith's open one (501) are gone.
            OpenDocket(_ => Checklists().RemoveAll(c => c.ChecklistId == 504 || c.ChecklistId == 501));

            // Once 504 and 501 are removed, the shift has no Site Safety Check at all, so the
            // template itself is reported as required.
            var screen = test.Do(VehiclesTab, "tap Yes", SignOffTab, ReadyForSupervisor);

            // The match is exact, including the double space and the curly apostrophe in the alert
            // text.
            Assert.Contains("ALERT Missing Mandatory Checklists: Docket can’t be approved.  Please create and submit all mandatory Checklists before approving docket.", screen);
            Assert.Contains("Site Safety Check (required)", screen);
            Assert.Contains("# Shift Docket", test.Do("answer Ok"));
        }

        [Fact]
        public void TheFormerCreatorsSaveAfterATakeOverIsRefused()
        {
            // Tom Baker signs in and opens the docket he created on the Harbour Works shift, which
            // is docket 7000.
            test.LogIn(user: "tbaker", password: "acme789");
            test.Do("tap Harbour Works", "tap Details", "tap Edit Docket");
            // John Smith, the linked shift's supervisor, takes Tom Baker's docket over on his phone.
            using var http = new HttpClient();
            // A second session signs in as jsmith directly against the server and sends its bearer
            // token, without going through the phone.
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", test.Server.Store.SignInUser(test.Server.Store.CompanyByCode("acme"), "jsmith", "acme123").Token);
            // EnsureSuccessStatusCode throws if the take-over is refused, which would stop the
            // test here.
            http.PostAsync(test.Server.Url + "/acme/Shift/TakeOverLinkedShiftDocket", new StringContent("{\"Id\":7000}")).Result.EnsureSuccessStatusCode();

            var screen = test.Do("type Comment Mine", "tap Save and Return to Shift List");

            // The phone's save is refused and the page swaps the save button for Return to Shift
            // List.
            Assert.Contains("The docket has been taken over by John Smith.", screen);
            Assert.Contains("[Button Return to Shift List]", screen);
            Assert.DoesNotContain("Save and Return to Shift List", screen);
            // The comment Tom Baker typed never reached the stored docket.
            Assert.Null(Docket(7000).Comment);
        }

        [Fact]
        public void GoToDocketOnYesterdaysShiftOpensADocketMadeFromItsDetails()
        {
            test.LogIn();

            // Yesterday's shift is found under Past Shifts; its Go to Docket goes straight to a
            // new docket page.
            var screen = test.Do("tab Past Shifts", "tap Details", "tap Go to Docket");

            Assert.Contains("# Shift Docket", screen);
            Assert.Contains("City Council - Pitt St, Sydney", screen);
            // The new docket belongs to shift 90 and holds one employee row.
            Assert.Equal((90, "John Smith"), (Docket().ShiftId, Docket().Employees.Single().EmployeeName));
        }

        [Fact]
        public void SigningOffNeedsTheNameAndANonEmptySignature()
        {
            // Opening the approval page directly skips the docket page and its checks.
            var docket = OpenDocket(route: "ShiftDocketApproval?shiftDocketId=");

            var screen = test.Do("tap Approve Docket", "answer Yes");
            Assert.Contains("Approved By is required.", screen);
            Assert.Contains("Signature is required.", screen);
            // The signature is drawn and then cleared, so the pad is left empty, and an empty pad
            // counts as no signature.
            test.Do("type Approved By Tom Baker", "sign Signature", "tap Clear Signature", "tap Approve Docket");
            screen = test.Do("answer Yes");

            Assert.Contains("Signature is required.", screen);
            Assert.Contains("[Button Approve Docket]", screen);
            // The refused approval leaves the docket unapproved.
            Assert.False(docket.Approved);
        }
    }
}
