/*
 * Exercises the Checklists tab on a simulated phone: listing the day's checklists, creating one
 * from a depot's template, opening and deleting rows, and fetching, viewing and caching PDF
 * reports. Each test logs in through OpenTab, then reads or edits the "acme" GeneralChecklists
 * store directly. It does so both to check what the phone sent and to make the server's data
 * differ from what the list already loaded. The creation tests rely on the store starting with six
 * checklists and a next id of 607.
 */
using System.IO;
using System.Linq;
using System.Text;
using Plugin.Settings;
using RennoNiaServer;
using Xamarin.Essentials;
using Xunit;

namespace DorraNor.Tests
{
    /// <summary>
    /// The general checklists issue's jobs: the Checklists tab's list, create from a template, open,
    /// delete and the report.
    /// </summary>
    public class GeneralChecklistTests
    {
        /// <summary>
        /// Logs in with the default user and returns the text of the Checklists tab's screen, the
        /// starting point of most tests here.
        /// </summary>
        private static string OpenTab(TestPhone test)
        {
            test.LogIn();
            return test.Do("tab Checklists");
        }

        private static GeneralChecklistData Data(TestPhone test) => test.Server.Store.Data<GeneralChecklistData>("acme", "GeneralChecklists");

        /// <summary>
        /// The checklist page is open on the checklist.
        /// </summary>
        private static void AssertOpened(TestPhone test, int checklistId)
        {
            var page = Assert.IsType<DorraNor.Pages.Checklist.Checklist>(test.Phone.CurrentPage);
            // The page holds ChecklistId as a string, so the int is compared in its text form.
            Assert.Equal(checklistId.ToString(), page.ChecklistId);
        }

        [Fact]
        public void ListShowsTheDaysChecklistsAndReloads()
        {
            using var test = new TestPhone();

            var screen = OpenTab(test);

            // The asterisk marks the selected tab.
            Assert.Contains("Tabs: Shifts | Messages | Checklists* | Profile", screen);
            // Each row shows its template name and start time, two spaces apart, with the status
            // and buttons on the lines below. A submitted row offers report buttons; an open row
            // offers Open and Delete.
            Assert.Contains("Depot Yard Inspection  06:00\nSubmitted\n[Button View Report]\n[Button Open Report in App]", screen);
            Assert.Contains("Vehicle Pre-Start Check  06:30\n[Button Open]\n[Button Delete]", screen);
            Assert.Contains("Toolbox Talk  07:00\n(created by: Mei Chen)", screen);
            // Mei Chen's own checklist and yesterday's are not listed.
            Assert.DoesNotContain("07:15", screen);
            Assert.DoesNotContain("06:10", screen);

            var data = Data(test);
            // Taking NextChecklistId++ keeps the counter ahead of the used id. The new row appears
            // only after Reload fetches the list again.
            data.Checklists.Add(new GeneralChecklist { ChecklistId = data.NextChecklistId++, ChecklistTemplateId = 61, DepotId = 1, StartTime = "08:40", CreatedByEmployeeId = 12 });
            screen = test.Do("tap Reload");
            Assert.Contains("Depot Yard Inspection  08:40", screen);
        }

        [Fact]
        public void ChecklistsTabShowsOnlyWhenTheAppSetupAsks()
        {
            using var test = new TestPhone();

            var screen = test.LogIn("roadsafe", "pwilson", "road123");

            Assert.Contains("Profile", screen);
            Assert.DoesNotContain("Checklists", screen);
        }

        [Fact]
        public void CreateFromADepotsTemplateOpensTheNewChecklist()
        {
            using var test = new TestPhone();
            OpenTab(test);

            var screen = test.Do("tap Add Checklist", "pick Depot Parramatta Depot");
            Assert.Contains("[Picker Depot: Parramatta Depot]", screen);
            screen = test.Do("pick Checklist Toolbox Talk", "tap Start Checklist");

            var created = Data(test).Checklists.Last();
            // 607 is the store's next id, 62 the template of the Toolbox Talk that was picked, 2
            // the Parramatta depot that was picked, and 12 the logged-in employee.
            Assert.Equal((607, 62, 2, 12), (created.ChecklistId, created.ChecklistTemplateId, created.DepotId, created.CreatedByEmployeeId));
            AssertOpened(test, 607);
            // The new checklist's page has replaced the form, so the Start Checklist button is
            // gone and the template's Topic field shows.
            Assert.DoesNotContain("[Button Start Checklist]", screen);
            Assert.Contains("Topic", screen);
        }

        [Fact]
        public void CreateRefusesNoTemplateAndTakesTheFirstDepotWhenNoneIsPicked()
        {
            using var test = new TestPhone();
            OpenTab(test);

            var screen = test.Do("tap Add Checklist", "tap Start Checklist");
            Assert.Contains("Checklist template is required.", screen);
            // Still six checklists: the refused start sent nothing to the server.
            Assert.Equal(6, Data(test).Checklists.Count);

            screen = test.Do("tap Cancel");
            Assert.DoesNotContain("Checklist template is required.", screen);
            Assert.Contains("[Button Add Checklist]", screen);

            test.Do("tap Add Checklist", "pick Checklist Depot Yard Inspection", "tap Start Checklist");
            var created = Data(test).Checklists.Last();
            // With no depot picked, the first one (id 1) is used. The id is 607 again because
            // nothing was created earlier in this test.
            Assert.Equal((607, 61, 1), (created.ChecklistId, created.ChecklistTemplateId, created.DepotId));
        }

        [Fact]
        public void OpenAndDeleteAfterConfirming()
        {
            using var test = new TestPhone();
            OpenTab(test);

            // "Delete #2" is the second row's Delete, which belongs to checklist 604.
            var screen = test.Do("tap Delete #2", "answer No");
            Assert.Contains("(created by: Mei Chen)", screen);
            screen = test.Do("tap Delete #2", "answer Yes");
            Assert.DoesNotContain("(created by: Mei Chen)", screen);
            Assert.DoesNotContain(Data(test).Checklists, c => c.ChecklistId == 604);

            // "tap Open" opens the first open row, checklist 601.
            test.Do("tap Open");
            AssertOpened(test, 601);
        }

        [Fact]
        public void DeleteRefusedByTheServerKeepsTheRow()
        {
            using var test = new TestPhone();
            OpenTab(test);
            // Submitted on another phone after the list was loaded.
            Data(test).Checklists.Single(c => c.ChecklistId == 601).FinishDateTime = "01/01/2030 08:00:00";

            // The server refuses because the stored checklist now has a finish time. The row keeps
            // its Open and Delete buttons.
            var screen = test.Do("tap Delete", "answer Yes");

            Assert.Contains("A submitted checklist cannot be deleted.", screen);
            Assert.Contains("Vehicle Pre-Start Check  06:30\n[Button Open]\n[Button Delete]", screen);
        }

        [Fact]
        public void ReportOpensInTheViewerOrAnotherApp()
        {
            using var test = new TestPhone();
            OpenTab(test);

            var screen = test.Do("tap View Report");

            Assert.Contains("# Document Viewer", screen);
            Assert.Contains("PDF: 1 page", screen);
            // The report is cached under the checklist's id, so checklist 602 becomes
            // Checklist602.pdf.
            var file = Path.Combine(FileSystem.CacheDirectory, "Checklist602.pdf");
            // Latin-1 maps every byte to one character, so the text written inside the cached PDF
            // can be searched as a string.
            Assert.Contains("(Defects found: Oil spill near bay 3, cleaned up) '", Encoding.Latin1.GetString(File.ReadAllBytes(file)));

            test.Do("back", "tap Open Report in App");
            // The launcher receives the same cached file that the viewer showed.
            Assert.Equal("[launcher] open file " + file, StubLog.Opened.Last());
        }

        [Fact]
        public void MissingReportLoadsOnReloadAndACachedReportNeedsNoNetwork()
        {
            using var test = new TestPhone();
            var screen = OpenTab(test);
            // One submitted checklist starts without its report, so the list shows a notice and
            // Load Report in place of View Report.
            Assert.Contains("A submitted checklist has no report yet. Tap Reload to load it.", screen);
            Assert.Contains("Vehicle Pre-Start Check  05:45\nSubmitted\n[Button Load Report]", screen);

            screen = test.Do("tap Load Report");
            Assert.DoesNotContain("Tap Reload to load it.", screen);
            screen = test.Do("tap View Report");
            Assert.Contains("PDF: 1 page", screen);

            // With the network off, the report cached by Load Report still opens.
            CrossSettings.Current.AddOrUpdateValue("StubNetworkOff", "true");
            screen = test.Do("back", "tap View Report");
            Assert.Contains("PDF: 1 page", screen);
        }

        [Fact]
        public void ReportTheServerCannotGiveShowsItsError()
        {
            using var test = new TestPhone();
            OpenTab(test);
            // Clearing the report's file name after the list loaded makes the server refuse the
            // report. Its error shows, and no viewer opens.
            Data(test).Checklists.Single(c => c.ChecklistId == 602).ReportFileName = null;

            var screen = test.Do("tap View Report");

            Assert.Contains("The checklist report has not been made yet.", screen);
            Assert.DoesNotContain("# Document Viewer", screen);
        }
    }
}
