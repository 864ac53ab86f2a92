/*
 * Drives the shift details page the way a user would and then checks both the rendered screen text
 * and the server's stored data. Every test opens the page by posting a Shell navigation with a
 * shiftId and shiftEmployeeId query, then taps, types and answers alerts through TestPhone.Do,
 * each call returning the screen that results. The Shift and Checklists helpers hand back the
 * server store's live objects. A test can therefore change them in the middle of a run to stand in
 * for another phone, and the page sees the change on its next server read. InOrder checks that
 * texts appear in a given order on one screen.
 */
using System.Collections.Generic;
using System.Linq;
using RennoNia.Models.Shift;
using RennoNiaServer;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace DorraNor.Tests
{
    /// <summary>
    /// The shift details issue's jobs: details, permit, call and map, documents and their viewers,
    /// take over a linked docket, the shift's checklists.
    /// </summary>
    public class ShiftDetailsTests
    {
        // The icon buttons of the document and checklist rows (font glyphs).
        const string Open = "\uDB83\uDDCB", OpenInApp = "\uDB80\uDFCB", Delete = "\uDB80\uDDB4", MissingReport = "\uDB84\uDF77";

        /// <summary>
        /// Logs in and opens shift details by the route a shift row navigates to; the page loads
        /// through its own OnAppearing.
        /// </summary>
        static (TestPhone test, string screen) OpenShift(string query)
        {
            // Each call builds its own phone and server, so tests share no state; the caller owns
            // the returned TestPhone and disposes it with a using declaration.
            var test = new TestPhone();
            test.LogIn();
            // The navigation is posted to the main queue rather than awaited here; Screen() is
            // then read so the caller gets the page after it has loaded.
            MainQueue.Post(() => Shell.Current.GoToAsync("ShiftDetails?" + query));
            return (test, test.Phone.Screen());
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an id that was not seeded. The
        /// returned object is the one the server reads, so setting PermitActivation or clearing
        /// Documents on it changes the server's next answer.
        /// </summary>
        static ShiftDetailsSeed Shift(TestPhone test, int shiftId) => test.Server.Store.Data<Dictionary<int, ShiftDetailsSeed>>("acme", "ShiftDetails")[shiftId];

        /// <summary>
        /// This is the one list behind every shift's checklists; tests add, remove or edit entries
        /// in it to change what the server reports.
        /// </summary>
        static List<ShiftChecklist> Checklists(TestPhone test) => test.Server.Store.Data<List<ShiftChecklist>>("acme", "ShiftChecklists");

        static void InOrder(string screen, params string[] texts)
        {
            // IndexOf gives each text's first occurrence, or -1 if it is absent. A text that also
            // appears earlier on the screen is therefore placed at that earlier spot.
            var positions = texts.Select(t => screen.IndexOf(t)).ToList();
            // Absence is checked first, because a -1 would otherwise sort to the front and could
            // pass or fail the order check for the wrong reason.
            Assert.DoesNotContain(-1, positions);
            // Sorted order must equal the found order. For example, positions [3, 10, 7] sort to
            // [3, 7, 10] and fail. Two texts at the same position pass.
            Assert.Equal(positions.OrderBy(p => p), positions);
        }

        [Fact]
        public void ShiftDetailsShowTheShiftItsTeamVehiclesAndArrowBoards()
        {
            // Shift 104 with employee 1004 is the started shift most of these tests use; its page
            // offers both the permit button and the docket button.
            var (test, screen) = OpenShift("shiftId=104&shiftEmployeeId=1004");
            using var _ = test;

            InOrder(screen, "# Shift Details", "Metro Roads", "Parramatta Rd, Annandale", "Start Depot", "05:30", "Team Leader",
                "Hard hat, Hi-vis vest", "Collect the permit from the depot office.", "Road Occupancy Licence", "[Button Activate Permit]", "[Button Go to Docket]");
            // Each tab shows its groups in order, and a traffic controller's row carries their
            // ticket text after the name.
            InOrder(test.Do("tap Team"), "Supervisors", "Sam Taylor", "Team Leaders", "John Smith", "Traffic Controllers", "Mei Chen", "TC 15015");
            InOrder(test.Do("tap Vehicles"), "UTE 12 - ABC123", "Truck 3 - XYZ789", "Stays on the project site", "Mei Chen", "Takes Sam Taylor");
            InOrder(test.Do("tap Arrow Boards / VMS Boards"), "AB-07 Solar arrow board", "VMS-02 Variable message sign");
        }

        [Fact]
        public void DocketAndPermitButtonsFollowReadOnlyTheShiftStartAndTheEmployee()
        {
            // Tomorrow's shift whose docket waits for the start.
            var (test, screen) = OpenShift("shiftId=101&shiftEmployeeId=1001");
            using var _ = test;
            // Shift 101 has not started yet, so a notice stands in for the docket button.
            Assert.Contains("The docket can be added once the shift has started.", screen);
            Assert.DoesNotContain("Go to Docket", screen);

            // The same shift opened with readOnly=true keeps its details but loses both action
            // buttons. Its checklists lose Add Checklist and the row icon that ShiftDocketTests
            // names EditChecklist.
            MainQueue.Post(() => Shell.Current.GoToAsync("ShiftDetails?shiftId=104&shiftEmployeeId=1004&readOnly=true"));
            screen = test.Phone.Screen();
            Assert.Contains("Road Occupancy Licence", screen);
            Assert.DoesNotContain("Go to Docket", screen);
            Assert.DoesNotContain("Activate Permit", screen);
            screen = test.Do("tap Checklists");
            Assert.Contains("Vehicle Pre-Start", screen);
            Assert.DoesNotContain("Add Checklist", screen);
            Assert.DoesNotContain("\uDB80\uDFEB", screen);

            // Another employee's place on the shift.
            MainQueue.Post(() => Shell.Current.GoToAsync("ShiftDetails?shiftId=104&shiftEmployeeId=1005"));
            // The page turns down an employee id that does not belong to this shift instead of
            // showing the shift.
            Assert.Contains("Shift not found.", test.Phone.Screen());
        }

        [Fact]
        public void PermitIsActivatedWithTheLocationThenDeactivated()
        {
            var (test, screen) = OpenShift("shiftId=104&shiftEmployeeId=1004");
            using var _ = test;
            // The stub location is set after the page has loaded but before the tap, so the
            // location is read when the permit is activated. The string "-33.87,151.21" is split
            // into latitude and longitude.
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("StubLocation", "-33.87,151.21");

            // The first tap only raises a confirmation alert; the server holds no activation until
            // the Yes answer.
            Assert.Contains("ALERT Permit Activated", test.Do("tap Activate Permit"));
            screen = test.Do("answer Yes");
            Assert.Contains("[Button Deactivate Permit]", screen);
            Assert.DoesNotContain("[Button Activate Permit]", screen);
            var activation = Shift(test, 104).PermitActivation;
            // The coordinates are stored as decimals, so the asserts use m literals: -33.87m and
            // 151.21m.
            Assert.Equal(-33.87m, activation.Latitude);
            Assert.Equal(151.21m, activation.Longitude);

            test.Do("tap Deactivate Permit");
            screen = test.Do("answer Yes");
            // "Permit]" matches the end of both button labels, so after deactivation neither an
            // Activate button nor a Deactivate button is shown.
            Assert.DoesNotContain("Permit]", screen);
            Assert.NotNull(Shift(test, 104).PermitDeactivation);
        }

        [Fact]
        public void PermitActivationAnsweredNoOrRefusedByTheServerChangesNothing()
        {
            var (test, _) = OpenShift("shiftId=104&shiftEmployeeId=1004");
            using var __ = test;

            // Answering No must leave the server untouched; PermitActivation stays null.
            test.Do("tap Activate Permit", "answer No");
            Assert.Null(Shift(test, 104).PermitActivation);

            // Activated from another phone since the page loaded.
            Shift(test, 104).PermitActivation = new ShiftPermitRequest { ShiftId = 104, ActionDateTime = "14/12/2026 06:00:00" };
            // The page still shows the Activate button it loaded with. The server refuses the
            // second activation, and the message appears while that button stays.
            var screen = test.Do("tap Activate Permit", "answer Yes");
            Assert.Contains("The permit has already been activated.", screen);
            Assert.Contains("[Button Activate Permit]", screen);
        }

        [Fact]
        public void CallATeamMemberThroughTheAndroidHeadAndOpenTheMap()
        {
            var (test, _) = OpenShift("shiftId=104&shiftEmployeeId=1004");
            using var __ = test;

            // The "#3" suffix picks the third Call button on the Team tab; the resulting intent is
            // the newest one the stub phone recorded.
            test.Do("tap Team", "tap Call #3");
            var call = test.Phone.Intents.Last();
            // The number is passed as the scheme-specific part of a VIEW intent with its spaces
            // kept.
            Assert.Equal(("android.intent.action.VIEW", "0400 111 015"), (call.Action, call.Data.SchemeSpecificPart));
            // A '#' of an extension stays part of the number the dialer gets.
            new DorraNor.Droid.Providers.CallProvider().MakeCall("0400 111 015#2");
            // The provider is called directly here rather than through the page, to check that the
            // text after '#' reaches the intent unchanged.
            Assert.Equal("0400 111 015#2", test.Phone.Intents.Last().Data.SchemeSpecificPart);

            test.Do("tap Details", "tap Map");
            // The map is opened with the site's coordinates followed by its address, as the stub
            // log records it.
            Assert.Equal("[map] -33.883,151.17 Parramatta Rd, Annandale", StubLog.Opened.Last());
        }

        [Fact]
        public void ShiftDocumentsAreSearchedAndOpenedInTheViewersOrAnotherApp()
        {
            var (test, _) = OpenShift("shiftId=104&shiftEmployeeId=1004");
            using var __ = test;

            // Without a search, both documents are listed, the PDF before the image.
            InOrder(test.Do("tap Documents"), "TrafficGuidancePlan.pdf", "SiteMap.png");
            // The search "PLAN" in capitals still matches TrafficGuidancePlan.pdf, so the match
            // ignores case. SiteMap.png drops out.
            var screen = test.Do("type Shift Documents PLAN");
            Assert.Contains("TrafficGuidancePlan.pdf", screen);
            Assert.DoesNotContain("SiteMap.png", screen);

            // With one row left, a plain Open tap hits the PDF, which opens in the document viewer
            // with its page count.
            screen = test.Do("tap " + Open);
            Assert.Contains("# Document Viewer", screen);
            Assert.Contains("PDF: 2 pages", screen);

            // Coming back to the documents reloads them and empties the search box.
            screen = test.Do("tap Close", "tap Details", "tap Documents");
            Assert.Contains("[SearchBar Shift Documents: ]", screen);
            screen = test.Do("tap " + Open + " #2");
            Assert.Contains("# Image Viewer", screen);
            // The image is downloaded into the cache folder under its own file name and shown from
            // that path.
            Assert.Contains("[Image " + System.IO.Path.Combine(test.DataFolder, "cache", "SiteMap.png") + "]", screen);

            test.Do("tap Close", "tap " + OpenInApp + " #1");
            // Open in app hands the cached PDF path to the launcher; the file is already cached
            // from the viewer visit above.
            Assert.Equal("[launcher] open file " + System.IO.Path.Combine(test.DataFolder, "cache", "TrafficGuidancePlan.pdf"), StubLog.Opened.Last());
        }

        [Fact]
        public void DownloadedDocumentsAreReusedOfflineOnlyAndAMissingOneIsReported()
        {
            var (test, _) = OpenShift("shiftId=104&shiftEmployeeId=1004");
            using var __ = test;
            // This opens and closes SiteMap.png so that it alone lands in the cache; the PDF is
            // never opened.
            test.Do("tap Documents", "tap " + Open + " #2", "tap Close");

            // Both documents gone from the server: online neither opens, offline the one already
            // downloaded does.
            Shift(test, 104).Documents.Clear();
            // While online the server is asked first, so a cached copy does not hide the fact that
            // the document is gone.
            var screen = test.Do("tap " + Open + " #2");
            Assert.Contains("Document not found.", screen);
            screen = test.Do("tap " + Open + " #1");
            Assert.Contains("Document not found.", screen);
            // After the error the page stays on shift details rather than opening a viewer.
            Assert.Contains("# Shift Details", screen);
            // With the network stub off, the already cached image opens without asking the server.
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("StubNetworkOff", "true");
            Assert.Contains("# Image Viewer", test.Do("tap " + Open + " #2"));
        }

        [Fact]
        public void SupervisorTakesOverTheDocketOfALinkedShift()
        {
            // Shift 103 with employee 1003 is the linked shift whose docket was created by someone
            // else, so a take-over button shows instead of Edit Docket.
            var (test, screen) = OpenShift("shiftId=103&shiftEmployeeId=1003");
            using var _ = test;
            Assert.Contains("[Button Take Over Docket]", screen);
            Assert.DoesNotContain("Edit Docket", screen);

            // The confirmation alert names the docket's current creator.
            Assert.Contains("created by Tom Baker", test.Do("tap Take Over Docket"));
            screen = test.Do("answer Yes");
            Assert.DoesNotContain("Take Over Docket", screen);
            Assert.Contains("[Button Edit Docket]", screen);
            // The docket now belongs to employee 12, the phone's user; it was created by employee
            // 31 before.
            Assert.Equal(12, Shift(test, 103).DocketCreatedByEmployeeId);
        }

        [Fact]
        public void TakingOverAnApprovedDocketIsRefused()
        {
            var (test, _) = OpenShift("shiftId=103&shiftEmployeeId=1003");
            using var __ = test;
            // This is set after the page loaded, so the button is still shown and only the
            // server's answer to the confirmed take-over refuses it.
            Shift(test, 103).HasApprovedDocket = true;

            var screen = test.Do("tap Take Over Docket", "answer Yes");
            Assert.Contains("The docket has already been approved.", screen);
            Assert.Contains("[Button Take Over Docket]", screen);
            // The creator stays 31 and the button stays, so a refused take-over changes nothing.
            Assert.Equal(31, Shift(test, 103).DocketCreatedByEmployeeId);
        }

        [Fact]
        public void ShiftChecklistsShowTheirReportAndStartANewChecklist()
        {
            var (test, _) = OpenShift("shiftId=104&shiftEmployeeId=1004");
            using var __ = test;

            var screen = test.Do("tap Checklists");
            // Each row shows its name and time, its creator and its state; the submitted row ends
            // with an Open icon for its report.
            InOrder(screen, "Site Safety Check", "06:20", "Vehicle Pre-Start", "(created by: Mei Chen)", "Submitted", Open);
            screen = test.Do("tap " + Open);
            Assert.Contains("# Document Viewer", screen);
            Assert.Contains("PDF: 1 page", screen);
            // The cached report is read as Latin-1 so that its text can be searched. In PDF
            // content, a shown line appears as a parenthesised string followed by the ' operator.
            Assert.Contains("(Odometer reading: 58210) '", System.Text.Encoding.Latin1.GetString(System.IO.File.ReadAllBytes(System.IO.Path.Combine(test.DataFolder, "cache", "VehiclePreStart-502.pdf"))));

            // Picking a template and starting it creates the checklist on the server and opens its
            // form.
            screen = test.Do("tap Close", "tap Add Checklist", "pick Checklist Template Vehicle Pre-Start (drivers)", "tap Start Checklist");
            Assert.Contains("Lights and indicators working", screen);
            // Assert.Single fails if the new id 550 is missing or duplicated.
            var created = Assert.Single(Checklists(test), c => c.ChecklistId == 550);
            // The new checklist is tied to shift 104 and template 51, with employee 12 as its
            // creator.
            Assert.Equal((104, 51, 12), (created.ShiftId.Value, created.ChecklistTemplateId, created.CreatedByEmployeeId.Value));
        }

        [Fact]
        public void SupervisorOrATeamLeaderWithoutSupervisorDeletesAnOpenChecklist()
        {
            var (test, _) = OpenShift("shiftId=103&shiftEmployeeId=1003");
            using var __ = test;

            // Employee 1003 is the supervisor on shift 103, so its open checklist 503 offers
            // Delete, which asks for confirmation first.
            Assert.Contains("ALERT Delete", test.Do("tap Checklists", "tap " + Delete));
            var screen = test.Do("answer Yes");
            // Checklist 503 was the shift's only one, so the list falls back to its empty text.
            Assert.Contains("No checklists available", screen);
            Assert.DoesNotContain(Checklists(test), c => c.ChecklistId == 503);

            // A team leader gets the right once a reload finds no supervisor on the shift.
            MainQueue.Post(() => Shell.Current.GoToAsync("ShiftDetails?shiftId=104&shiftEmployeeId=1004"));
            // The screen is read to let the reloaded page settle before the next tap.
            test.Phone.Screen();
            // Shift 104 has a supervisor, so its team leader gets no Delete icon.
            Assert.DoesNotContain(Delete, test.Do("tap Checklists"));
            // The server-side removal alone does not change the page, which keeps what it loaded.
            Shift(test, 104).Crew.RemoveAll(c => c.Supervisor);
            // Opening a row with its edit icon and going back reloads the details. The reload now
            // finds no supervisor, so Delete appears for the team leader.
            Assert.Contains(Delete, test.Do("tap \uDB80\uDFEB", "back", "tap Checklists"));
        }

        [Fact]
        public void AMissingReportIsLookedForAgainAndASubmittedChecklistIsNotDeleted()
        {
            var (test, _) = OpenShift("shiftId=104&shiftEmployeeId=1004");
            using var __ = test;
            // Sam Taylor's report (504), missing when the details were read, is made by this read.
            Assert.DoesNotContain("is still being made", test.Do("tap Checklists"));

            // The new checklist 550 is filled in and submitted; its report does not exist yet, so
            // the row says it is still being made.
            var screen = test.Do("tap Add Checklist", "pick Checklist Template Vehicle Pre-Start (drivers)", "tap Start Checklist",
                "tap Lights and indicators working", "type Odometer reading 4321", "tap Submit");
            Assert.Contains("is still being made", screen);
            // The missing-report icon asks the server again; this time the report is found and the
            // notice goes.
            screen = test.Do("tap " + MissingReport);
            Assert.DoesNotContain("is still being made", screen);
            // The third row is the newly submitted checklist; its report is cached as
            // Checklist550.pdf and handed to the launcher.
            test.Do("tap " + OpenInApp + " #3");
            var file = System.IO.Path.Combine(test.DataFolder, "cache", "Checklist550.pdf");
            Assert.Equal("[launcher] open file " + file, StubLog.Opened.Last());
            var report = System.Text.Encoding.Latin1.GetString(System.IO.File.ReadAllBytes(file));
            // A ticked item is printed as Yes, and a typed entry is printed as it was typed.
            Assert.Contains("(Lights and indicators working: Yes) '", report);
            Assert.Contains("(Odometer reading: 4321) '", report);

            // Submitted on another phone after the list loaded.
            MainQueue.Post(() => Shell.Current.GoToAsync("ShiftDetails?shiftId=103&shiftEmployeeId=1003"));
            test.Phone.Screen();
            test.Do("tap Checklists");
            // Checklist 503 is marked submitted after the list loaded, so the Delete icon is still
            // on screen when it is tapped.
            Checklists(test).Single(c => c.ChecklistId == 503).FinishDateTime = "14/12/2026 10:00:00";
            screen = test.Do("tap " + Delete, "answer Yes");
            Assert.Contains("A submitted checklist cannot be deleted.", screen);
            // After the refusal the icon stays, because the list is not reloaded.
            Assert.Contains(Delete, screen);
        }
    }
}
