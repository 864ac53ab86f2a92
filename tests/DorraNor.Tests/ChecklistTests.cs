using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using RennoNiaServer;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DorraNor.Tests
{
    /// <summary>
    /// The checklist page's jobs on checklist 501 (shift 104, "Site Safety Check"): open, switch
    /// section, answer, photos, drawing, signature, question document, add/delete a section, save
    /// and submit; then the rules they rest on.
    /// </summary>
    public class ChecklistTests
    {
        /// <summary>
        /// Texts shown on three icon buttons; a step "tap " followed by one of these presses that
        /// button, so each must match what the page shows.
        /// </summary>
        const string LoadDocument = "\uDB83\uDDCB", OpenDocument = "\uDB80\uDFCB", EditSignature = "\uDB80\uDFEB";

        /// <summary>
        /// Logs in and opens the checklist through its route, as the shift's checklist list does.
        /// </summary>
        static string Open(TestPhone test, int checklistId = 501, string user = "jsmith", string password = "acme123")
        {
            test.LogIn(user: user, password: password);
            // Navigation is queued on the main thread, where the app's own navigation runs, and
            // the "show" step then returns the text of the opened page.
            Device.BeginInvokeOnMainThread(() => Shell.Current.GoToAsync($"Checklist?checklistId={checklistId}&supervisorTeamLeaderEdit=False"));
            return test.Do("show");
        }

        /// <summary>
        /// Store.Data keeps one object per company and section for the run, here under
        /// "acme/Checklists", so reads see what the server's actions saved, and values set here are
        /// served on the page's next request.
        /// </summary>
        static ChecklistData Data(TestPhone test) => test.Server.Store.Data<ChecklistData>("acme", "Checklists");

        static StoredChecklist Checklist(TestPhone test, int checklistId = 501) => Data(test).Checklists.Single(c => c.ChecklistId == checklistId);

        /// <summary>
        /// Searches the answers of every section, so a question id that appears in more than one
        /// section makes Single throw.
        /// </summary>
        static StoredAnswer Answer(TestPhone test, int questionId) => Checklist(test).Sections.SelectMany(s => s.Answers).Single(a => a.ChecklistQuestionId == questionId);

        /// <summary>
        /// A 48 x 32 picture in the folder the camera and the gallery take from.
        /// </summary>
        static void PutPicture(TestPhone test)
        {
            // The folder sits in the test's data folder and its path goes into the
            // "StubPictureFolder" setting; each take copies kerb.jpg under a new name into the
            // cache folder.
            var folder = Directory.CreateDirectory(Path.Combine(test.DataFolder, "pictures")).FullName;
            using (var bitmap = new SKBitmap(48, 32))
            using (var data = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 90))
            {
                File.WriteAllBytes(Path.Combine(folder, "kerb.jpg"), data.ToArray());
            }
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("StubPictureFolder", folder);
        }

        [Fact]
        public void OpeningShowsTheChecklistAndItsFirstSection()
        {
            using var test = new TestPhone();

            var screen = Open(test);

            Assert.Contains("Checklist - Site Safety Check", screen);
            Assert.Contains("Created By: John Smith", screen);
            Assert.Contains("[Entry Site contact name: ]", screen);
            Assert.Contains("[Editor Site description: Two lanes closed northbound]", screen);
            // Dates are shown day first, as the picked value in the save test also shows.
            Assert.Contains("[DatePicker Inspection date: 01/07/2025]", screen);
            Assert.Contains("SSC-501", screen);
            // The checklist number shows as text, not as an editable entry.
            Assert.DoesNotContain("[Entry Checklist number", screen);
            Assert.Contains("Vehicle Check", screen);
            // Shown only when an incident is ticked.
            Assert.DoesNotContain("Incident Details", screen);
            Assert.Contains("[Button Submit]", screen);
        }

        [Fact]
        public void TappingASectionHeaderShowsItsAnswers()
        {
            using var test = new TestPhone();
            Open(test);

            // Tapping a header switches the shown section, so the first section's fields leave the
            // screen.
            var screen = test.Do("tap Hazards");

            Assert.Contains("[CheckBox Hazards present: unchecked]", screen);
            Assert.Contains("[RadioButton Rain: not selected]", screen);
            Assert.DoesNotContain("Site contact name", screen);
        }

        [Fact]
        public void AnswersOfEveryTypeAreSavedAndShowTheQuestionsTheyControl()
        {
            using var test = new TestPhone();
            Open(test);

            test.Do("type Site contact name Jane Citizen", "type Site description Detour in place", "type Workers on site 12",
                "pick Inspection date 2026-01-02", "pick Inspection time 09:15", "tap Hazards");
            Assert.DoesNotContain("Describe the hazards", test.Do("show"));
            // Describe the hazards appears only once Hazards present is ticked.
            Assert.Contains("[Entry Describe the hazards: ]", test.Do("tap Hazards present"));
            test.Do("type Describe the hazards Broken kerb", "tap Hard hat", "tap Rain", "pick Traffic control method Detour", "tap Sign Off");
            Assert.Contains("Incident Details", test.Do("tap Incident occurred"));
            test.Do("tap Save");

            Assert.Equal("Jane Citizen", Answer(test, 701).Answer);
            Assert.Equal("Detour in place", Answer(test, 702).Answer);
            Assert.Equal("12", Answer(test, 703).Answer);
            // Picked as 2026-01-02, the date is stored day first, as 02/01/2026.
            Assert.Equal("02/01/2026", Answer(test, 704).Answer);
            Assert.Equal("09:15", Answer(test, 705).Answer);
            // A ticked checkbox is stored as "1".
            Assert.Equal("1", Answer(test, 706).Answer);
            Assert.Equal("Broken kerb", Answer(test, 709).Answer);
            Assert.Equal(new[] { 7071, 7072 }, Answer(test, 707).SelectedChoiceIds);
            // A single choice, whether radio or picker, is stored as the id of the chosen answer
            // rather than its text.
            Assert.Equal(7082, Answer(test, 708).ChecklistMultiChoiceAnswerId);
            Assert.Equal(7103, Answer(test, 710).ChecklistMultiChoiceAnswerId);
            Assert.Equal("1", Answer(test, 717).Answer);
        }

        [Fact]
        public void PhotosAreUploadedCountedViewedAndDeleted()
        {
            using var test = new TestPhone();
            PutPicture(test);
            Open(test);
            test.Do("tap Hazards", "tap Hazards present");

            // Each take uploads at once and raises the count on the button, before any Save.
            Assert.Contains("[Button Photos (1)]", test.Do("tap Take Photo"));
            Assert.Contains("[Button Photos (2)]", test.Do("tap Pick Photo"));
            // Two takes of the one kerb.jpg give two stored files, because each take copies it
            // under a new name.
            Assert.Equal(2, Data(test).AnswerFiles.Keys.Count(k => k.EndsWith(".jpg")));
            // Delete asks for confirmation, and the photos page stays open afterwards.
            var screen = test.Do("tap Photos (2)", "tap Delete", "answer Yes");
            Assert.Contains("# Checklist Photos", screen);
            Assert.Single(Data(test).AnswerFiles.Keys, k => k.EndsWith(".jpg"));

            Assert.Contains("[Button Photos (1)]", test.Do("tap Close"));
            test.Do("tap Save");
            // Only Save attaches the remaining photo to the answer, giving it an id and a file
            // name that is already among the uploads.
            var photo = Assert.Single(Answer(test, 709).Photos);
            Assert.NotNull(photo.ChecklistPhotoId);
            Assert.True(Data(test).AnswerFiles.ContainsKey(photo.FileName));
        }

        [Fact]
        public void DrawingOnTheQuestionPictureIsUploadedAndSavedWithTheAnswer()
        {
            using var test = new TestPhone();
            // An empty drawing URL is no drawing yet: the question's picture is drawn on.
            Answer(test, 712).DrawingStorageUrl = "";
            Open(test);
            test.Do("tap Sign Off");

            // The question's colour (#0000FF) is the one picked for drawing.
            Assert.Contains("[Picker: Blue]", test.Do("tap imgDrawing"));
            // Update closes the drawing page and returns to the section, whose questions show
            // again.
            var screen = test.Do("draw", "tap Update");
            Assert.Contains("Incident occurred", screen);
            test.Do("tap Save");

            // The drawing is uploaded as a PNG; the file name in its URL is the key of the stored
            // upload.
            var url = Answer(test, 712).DrawingStorageUrl;
            Assert.EndsWith(".png", url);
            using var drawing = SKBitmap.Decode(Data(test).AnswerFiles[Path.GetFileName(url)]);
            Assert.Contains(drawing.Pixels, p => p == SKColors.Blue);
            // The picture's dark lines, under the blue marks.
            Assert.Contains(drawing.Pixels, p => p.Blue < 100);
        }

        [Fact]
        public void CancelAndClearDropTheMarksAndCloseUploadsNothing()
        {
            using var test = new TestPhone();
            Open(test);
            // Single requires exactly one stored file, so each Update, even after Cancel or Clear,
            // must leave one upload; a pure blue pixel means the drawn marks are present.
            bool marked() => Data(test).AnswerFiles.Values.Select(bytes => SKBitmap.Decode(bytes)).Single().Pixels.Contains(SKColors.Blue);

            // Cancel drops the marks but keeps the drawing page open, so the Update that follows
            // uploads the unmarked picture.
            test.Do("tap Sign Off", "tap imgDrawing", "draw", "tap Cancel", "tap Update");
            Assert.False(marked());
            // Close leaves without uploading, so the stored file is still the unmarked one.
            test.Do("tap imgDrawing", "draw", "tap Close");
            Assert.False(marked());
            test.Do("tap imgDrawing", "draw", "tap Update");
            Assert.True(marked());
            // The answer's marked drawing is reloaded; Clear goes back to the question's picture,
            // and the update replaces the answer's file.
            test.Do("tap imgDrawing", "tap Clear", "tap Update");
            Assert.False(marked());
        }

        [Fact]
        public void SignatureIsSavedWithItsPointsWhichTheNextEditRestores()
        {
            using var test = new TestPhone();
            Open(test);
            Assert.Contains("[SignaturePadView]", test.Do("tap Sign Off", "tap " + EditSignature));

            // Each sign step draws one stroke; the saved answer keeps the typed name, the image
            // bytes and the points as JSON.
            test.Do("sign Team leader signature", "type Signatory Name John Smith", "tap Save");
            var answer = Answer(test, 711);
            Assert.Equal("John Smith", answer.Answer);
            Assert.NotNull(SKBitmap.Decode(answer.AnswerBinary));
            // One sign step gives a stroke of 4 points.
            Assert.Equal(4, JsonConvert.DeserializeObject<Point[]>(answer.SignaturePoints).Length);

            test.Do("tap " + EditSignature, "sign Team leader signature", "tap Save");
            // The edit restores the 4 saved points and the new stroke adds 4 more, so 4 + 4 = 8.
            Assert.Equal(8, JsonConvert.DeserializeObject<Point[]>(Answer(test, 711).SignaturePoints).Length);
        }

        [Fact]
        public void QuestionDocumentOpensInTheViewerOrInAnotherApp()
        {
            using var test = new TestPhone();
            Open(test);

            var screen = test.Do("tap " + LoadDocument);
            Assert.Contains("# Document Viewer", screen);
            Assert.Contains("PDF: 1 page", screen);

            test.Do("back", "tap " + OpenDocument);
            // Opening in another app only logs a line that ends with the downloaded file's path.
            Assert.EndsWith("TGS-104.pdf", StubLog.Opened.Last());
        }

        [Fact]
        public void ARepeatableSectionIsAddedSavedAndDeleted()
        {
            using var test = new TestPhone();
            Open(test);

            var screen = test.Do("tap Vehicle Check", "tap Add New Section", "type Vehicle registration XYZ-987", "tap Save");
            // With two copies, the section's header carries a number.
            Assert.Contains("Vehicle Check (2)", screen);
            // Template section 56 now has two stored copies, the seed's and the added one, in that
            // order.
            Assert.Equal(new[] { "ABC-123", "XYZ-987" }, Checklist(test).Sections.Where(s => s.ChecklistTemplateSectionId == 56).Select(s => s.Answers.Single().Answer));

            screen = test.Do("tap Delete This Section", "answer Yes");
            Assert.DoesNotContain("Vehicle Check (", screen);
            var left = Assert.Single(Checklist(test).Sections, s => s.ChecklistTemplateSectionId == 56);
            // With one copy left, its number is cleared and the header drops the count.
            Assert.Null(left.MultiNumber);
        }

        [Fact]
        public void SaveAndCloseAndSubmitGoBackToTheShift()
        {
            using var test = new TestPhone();
            Open(test);

            // Save and Close saves before leaving, as the stored answer shows.
            var screen = test.Do("type Site contact name Jane Citizen", "tap Save and Close");
            Assert.DoesNotContain("Site Safety Check", screen);
            Assert.Equal("Jane Citizen", Answer(test, 701).Answer);

            Device.BeginInvokeOnMainThread(() => Shell.Current.GoToAsync("Checklist?checklistId=501&supervisorTeamLeaderEdit=True"));
            Assert.Contains("[Entry Site contact name: Jane Citizen]", test.Do("show"));
            screen = test.Do("tap Submit");
            Assert.DoesNotContain("Site Safety Check", screen);
            Assert.NotNull(Checklist(test).FinishDateTime);
            Assert.Equal(-33.8688m, Checklist(test).Latitude);
        }

        [Fact]
        public void SubmitIsStoppedByRequiredAnswersBadNumbersAndMissingPhotosOfShownQuestionsOnly()
        {
            using var test = new TestPhone();
            Open(test);

            // 2.5 is rejected because the field takes whole numbers only, while 60 is a whole
            // number but falls outside the range of 1 to 50.
            var screen = test.Do("type Workers on site 2.5", "tap Submit");
            Assert.Contains("Validation failed. Correct invalid data entry before saving checklist.", screen);
            Assert.Contains("Answer is required.", screen);
            Assert.Contains("Invalid number value. Decimal point not allowed.", screen);
            Assert.Contains("Enter between 1 and 50 workers.", test.Do("type Workers on site 60", "tap Submit"));

            test.Do("type Site contact name Jane Citizen", "type Workers on site 8", "tap Hazards", "tap Hazards present", "type Describe the hazards Broken kerb");
            // A shown question that needs photos stops the submit until at least one photo is
            // taken.
            Assert.Contains("Minimum 1 photos are required.", test.Do("tap Submit"));
            // Unticking Hazards present hides the photo question so its rule lapses, and ticking
            // Incident occurred shows the incident section, whose required answer now stops the
            // submit.
            test.Do("tap Hazards present", "tap Sign Off", "tap Incident occurred", "tap Submit", "tap Incident Details");
            Assert.Contains("Answer is required.", test.Do("show"));
            Assert.Null(Checklist(test).FinishDateTime);

            // Hidden again, the incident's required answer no longer stops the submit.
            test.Do("tap Sign Off", "tap Incident occurred", "tap Submit");
            Assert.NotNull(Checklist(test).FinishDateTime);
        }

        [Fact]
        public void AnAnswerShowsAnUnsavedSectionThatDependsOnIt()
        {
            using var test = new TestPhone();
            // Checklist 503 was never saved: none of its sections has an id yet.
            Open(test, 503);

            Assert.DoesNotContain("Incident Details", test.Do("tap Sign Off"));
            Assert.Contains("Incident Details", test.Do("tap Incident occurred"));
        }

        [Fact]
        public void ACrewMemberEditsOnlyTheirOwnCrewSectionAddsOneAndCannotSubmit()
        {
            using var test = new TestPhone();
            var screen = Open(test, user: "mchen", password: "acme456");

            // A crew member sees the other sections read only and gets no Submit button.
            Assert.Contains("[Entry Site contact name: ] (disabled)", screen);
            Assert.DoesNotContain("[Button Submit]", screen);
            screen = test.Do("tap Crew Sign On");
            // The seed's crew entry for another person stays read only.
            Assert.Contains("[Entry Crew member name: John Smith] (disabled)", screen);

            screen = test.Do("tap Add New Section", "type Crew member name Mei Chen");
            Assert.Contains("[Entry Crew member name: Mei Chen]", screen);
            // Once the crew member has added a section, the button is gone.
            Assert.DoesNotContain("Add New Section", screen);
            test.Do("tap Save");
            var added = Checklist(test).Sections.Last(s => s.ChecklistTemplateSectionId == 54);
            // The new section records the signed-in user, who is employee 15 in the seed.
            Assert.Equal(15, added.CreatedByEmployeeID);
            Assert.Equal("Mei Chen", added.Answers.Single().Answer);
        }

        [Fact]
        public void TheEssentialsPickerPathTurnsAndShrinksThePhotoBeforeUpload()
        {
            using var test = new TestPhone();
            PutPicture(test);
            Open(test);
            // Changing the media plugin setting partway through sends the next take through the
            // Essentials picker.
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue(Constants.XamarinMediaPluginKey, Constants.XamarinEssentialsMediaPlugin);

            test.Do("tap Hazards", "tap Hazards present", "tap Take Photo");

            using var photo = SKBitmap.Decode(Data(test).AnswerFiles.Single(f => f.Key.EndsWith(".jpg")).Value);
            // The 48 x 32 picture comes back as 12 x 8, each side a quarter of its size, with the
            // 3:2 ratio kept.
            Assert.Equal((12, 8), (photo.Width, photo.Height));
        }

        [Fact]
        public void FailuresOfTheServerAndTheNetworkAreShown()
        {
            using var test = new TestPhone();
            // A checklist id that the seed lacks brings the server's not-found message to the
            // screen.
            Assert.Contains("Checklist not found.", Open(test, 999));
            test.Do("back");

            Device.BeginInvokeOnMainThread(() => Shell.Current.GoToAsync("Checklist?checklistId=501&supervisorTeamLeaderEdit=False"));
            test.Do("show");
            // Setting the finish time directly on the stored checklist makes it submitted on the
            // server while the page still shows it open, so Save is refused.
            Checklist(test).FinishDateTime = "01/01/2026 10:00:00";
            Assert.Contains("The checklist has been submitted and can no longer be changed.", test.Do("tap Save"));

            // The settings file is read again on each access, so the next Save already sees the
            // network as off.
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("StubNetworkOff", "true");
            Assert.Contains("Network connection required.", test.Do("tap Save"));
        }
    }
}
