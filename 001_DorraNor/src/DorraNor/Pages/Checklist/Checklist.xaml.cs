/*
 * Runs a checklist entry page that takes a checklist id and an edit flag from Shell query
 * parameters, passes them to a ChecklistEntryViewModel on first appearance, and sets the
 * per-question answer templates on a template selector. While the page is visible it listens for
 * view-model messages: it navigates back after a save, confirms section deletion and scrolls to
 * the top when a section is selected. It removes those subscriptions when it disappears. Its
 * drawing part lets the user sketch over a background image on a SkiaSharp canvas. Touches build
 * paths keyed by touch id, each paint snapshots the canvas, and the update button encodes that
 * snapshot and uploads it as the answer's drawing. DisposeDrawing releases the bitmap, paths and
 * snapshot when a drawing opens, on clear, on close and when the page disappears.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RennoNia.Models.Core;
using RennoNia.Models.Checklist;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RennoNia.Models.Extensions;
using DorraNor.Models;
using DorraNor.Services;
using DorraNor.ViewModels.Checklist;
using RennoNia.Models.Enums;
using DorraNor.DataTemplateSelectors;

namespace DorraNor.Pages.Checklist
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(ChecklistId), "checklistId")]
    [QueryProperty(nameof(SupervisorTeamLeaderEdit), "supervisorTeamLeaderEdit")]
    public partial class Checklist : ContentPage
    {       
        /// <summary>
        /// These hold the raw strings Shell assigns from the query, and OnAppearing parses them.
        /// </summary>
        string checklistId;
        string supervisorTeamLeaderEdit;

        public string ChecklistId
        {
            get => checklistId;
            set
            {
                // Ordinal equality skips the change notification when Shell assigns the value it
                // already holds.
                if (string.Equals(checklistId, value, StringComparison.Ordinal))
                    return;
                checklistId = value;
                OnPropertyChanged(nameof(ChecklistId));
            }
        }

        public string SupervisorTeamLeaderEdit
        {
            get => supervisorTeamLeaderEdit;
            set
            {
                if (string.Equals(supervisorTeamLeaderEdit, value, StringComparison.Ordinal))
                    return;
                supervisorTeamLeaderEdit = value;
                OnPropertyChanged(nameof(SupervisorTeamLeaderEdit));
            }
        }
        readonly ChecklistEntryViewModel checklistEntryViewModel;
        /// <summary>
        /// This is the answer whose drawing is open. The tap handler sets it, and painting, pen
        /// colour, upload and image loading all read it.
        /// </summary>
        ChecklistAnswerViewModel selectedDrawingAnswer;
        /// <summary>
        /// This is the decoded background image, drawn under the strokes. It stays null when there
        /// is no image or its bytes could not be decoded.
        /// </summary>
        SKBitmap drawingBitmapImage = null;
        /// <summary>
        /// This holds the latest canvas snapshot. Each paint replaces it, and the update button
        /// encodes it.
        /// </summary>
        SKImage skImage = null;
        List<SKDrawingPathData> completedDrawingPaths = new List<SKDrawingPathData>();
        /// <summary>
        /// Unfinished strokes are keyed by touch id, so several fingers can draw separate paths at
        /// the same time. On release a stroke moves to completedDrawingPaths.
        /// </summary>
        Dictionary<long, SKDrawingPathData> temporaryDrawingPaths = new Dictionary<long, SKDrawingPathData>();
        public Checklist()
        {
            InitializeComponent();

            // The text template is AnswerTemplate of the XAML; the others are built in Checklist.AnswerTemplates.cs.
            var questionTypeTemplateSelector = (QuestionTypeTemplateSelector)Resources["questionTypeTemplateSelector"];
            // The selector comes from the XAML resources, so it can only be set up after
            // InitializeComponent. Loader methods are wrapped in DataTemplate so a new view is
            // built for each item, while the Create methods already return templates.
            questionTypeTemplateSelector.DefaultTemplate = CreateUnsupportedQuestionTemplate();
            questionTypeTemplateSelector.EditorTemplate = new DataTemplate(LoadEditorTemplate);
            questionTypeTemplateSelector.NumberTemplate = new DataTemplate(LoadNumberTemplate);
            questionTypeTemplateSelector.DateTemplate = new DataTemplate(LoadDateTemplate);
            questionTypeTemplateSelector.TimeTemplate = new DataTemplate(LoadTimeTemplate);
            questionTypeTemplateSelector.TickTemplate = new DataTemplate(CreateBooleanAnswerView);
            questionTypeTemplateSelector.TickBoxesTemplate = new DataTemplate(LoadTickBoxesTemplate);
            questionTypeTemplateSelector.OptionButtonsTemplate = new DataTemplate(LoadOptionButtonsTemplate);
            questionTypeTemplateSelector.DropDownListTemplate = new DataTemplate(LoadDropDownListTemplate);
            questionTypeTemplateSelector.SignatureTemplate = new DataTemplate(LoadSignatureTemplate);
            questionTypeTemplateSelector.DrawingTemplate = CreateDrawingAnswerTemplate();
            questionTypeTemplateSelector.UniqueIdTemplate = CreateUniqueIdTemplate();
            questionTypeTemplateSelector.DocumentTemplate = CreateChecklistQuestionDocumentTemplate();
            BindableLayout.SetItemTemplate(slSectionHeaders, CreateSectionHeaderTemplate());

            // The same instance serves as binding context and as the field every handler uses.
            BindingContext = checklistEntryViewModel = new ChecklistEntryViewModel();
            Shell.SetNavBarIsVisible(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationService.SetShellTitle(this, "Checklist");

            // OnAppearing runs again whenever the page reappears, and this guard loads only until
            // the view model reports Loaded. A missing id converts to 0, and non-numeric text
            // throws. An empty edit flag gives false, "true" in any case gives true, and other
            // text throws.
            if (!checklistEntryViewModel.Loaded)
            {
                checklistEntryViewModel.ChecklistId = Convert.ToInt32(ChecklistId);
                checklistEntryViewModel.SupervisorTeamLeaderEdit = !string.IsNullOrEmpty(SupervisorTeamLeaderEdit) && Convert.ToBoolean(SupervisorTeamLeaderEdit);
                checklistEntryViewModel.OnLoad();
            }

            // RegisterSubscription is paired with DisposeSubscription in OnDisappearing, so each
            // visible period holds one set of handlers.
            RegisterSubscription();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DisposeSubscription();
            DisposeDrawing();
        }

        void RegisterSubscription()
        {
            MessagingCenter.Subscribe<ChecklistEntryViewModel>(this, MessageTypes.OnChecklistSaved.ToString(), async vm =>
            {
                // In Shell routing, ".." navigates back one level once the checklist is saved.
                await NavigationService.NavigateTo("..");
            });

            MessagingCenter.Subscribe<ChecklistEntryViewModel>(this, MessageTypes.DeleteChecklistSectionConfirmation.ToString(), async vm =>
            {
                // DisplayAlert returns true only for the "Yes" button, so a section is deleted
                // only after confirmation.
                if (await DisplayAlert("Delete Section", "Are you sure you want to delete this section?", "Yes", "No"))
                {
                    checklistEntryViewModel.DeleteSection();
                }
            });

            MessagingCenter.Subscribe<ChecklistEntryViewModel>(this, MessageTypes.ChecklistSectionSelected.ToString(), async vm =>
            {
                await svCurrentAnswers.ScrollToAsync(0, 0, true);
            });
        }

        void DisposeSubscription()
        {
            // The message keys must match the ones used in RegisterSubscription, or a stale
            // handler stays attached.
            MessagingCenter.Unsubscribe<ChecklistEntryViewModel>(this, MessageTypes.OnChecklistSaved.ToString());
            MessagingCenter.Unsubscribe<ChecklistEntryViewModel>(this, MessageTypes.DeleteChecklistSectionConfirmation.ToString());
            MessagingCenter.Unsubscribe<ChecklistEntryViewModel>(this, MessageTypes.ChecklistSectionSelected.ToString());
        }

        #region Drawing

        void imgDrawingImage_Tapped(object sender, EventArgs e)
        {
            checklistEntryViewModel.ShowDrawingArea = true;
            checklistEntryViewModel.Busy = true;

            // This releases the previous answer's background, strokes and snapshot, so nothing
            // carries over to the newly tapped answer.
            DisposeDrawing();

            var eventArgs = e as TappedEventArgs;
            // The gesture's parameter supplies the answer whose drawing image was tapped.
            selectedDrawingAnswer = eventArgs.Parameter as ChecklistAnswerViewModel;

            if (checklistEntryViewModel.SKColors.Any())
            {
                var drawingColorMatched = false;
                // The stored colour is parsed and rewritten in SKColor's own string form. It
                // therefore matches a palette entry only when the palette Value uses that same
                // form.
                if (!string.IsNullOrEmpty(selectedDrawingAnswer.DrawingColor) && SKColor.TryParse(selectedDrawingAnswer.DrawingColor, out var existingDrawingColor))
                {
                    var colorHexCode = existingDrawingColor.ToString();
                    var skColor = checklistEntryViewModel.SKColors.FirstOrDefault(c => c.Value == colorHexCode);
                    if (skColor != null)
                    {
                        checklistEntryViewModel.SelectedSKColor = skColor;
                        drawingColorMatched = true;
                    }
                }

                // When the answer has no stored colour, or it matches no palette entry, the first
                // palette colour is preselected.
                if (!drawingColorMatched)
                {
                    checklistEntryViewModel.SelectedSKColor = checklistEntryViewModel.SKColors[0];
                }
            }
                        
            // Passing false makes the answer's saved drawing win over the question's base image.
            LoadCanvas(false);
        }

        void canvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            // Nothing is drawn until an answer is selected, and no snapshot is taken either.
            if (selectedDrawingAnswer != null)
            {
                var surface = e.Surface;
                var info = e.Info;
                var canvas = surface.Canvas;

                // Each paint redraws everything: white fill, then the background fitted to the
                // canvas, then in-progress strokes, then finished strokes.
                canvas.Clear(SKColors.White);

                // First draw the bitmap (it should be at the bottom)
                if (drawingBitmapImage != null)
                {
                    float canvasWidth = info.Width;
                    float canvasHeight = info.Height;

                    // Assuming drawingBitmapImage holds your loaded drawing
                    float imageWidth = drawingBitmapImage.Width;
                    float imageHeight = drawingBitmapImage.Height;

                    // Calculate the scale to fit the image within the canvas
                    float scale = Math.Min(canvasWidth / imageWidth, canvasHeight / imageHeight);

                    // Calculate the starting points of the image to center it
                    float startX = (canvasWidth - scale * imageWidth) / 2;
                    float startY = (canvasHeight - scale * imageHeight) / 2;

                    // Define the destination rectangle for the image
                    SKRect destRect = new SKRect(
                        startX,
                        startY,
                        startX + scale * imageWidth,
                        startY + scale * imageHeight);

                    // Worked example: a 1000x800 canvas and a 500x500 image give scale min(2, 1.6)
                    // = 1.6. The image becomes 800x800 at startX = (1000 - 800) / 2 = 100 and
                    // startY = 0, so the aspect ratio is kept and the image is letterboxed.
                    canvas.DrawBitmap(drawingBitmapImage, destRect);
                }

                // Then draw the user's annotations (they should be on top)
                var paint = new SKPaint
                {
                    IsAntialias = true,
                    Style = SKPaintStyle.Stroke,
                    StrokeWidth = 5
                };

                // Draw temporary drawing paths
                foreach (var temporaryDrawingPath in temporaryDrawingPaths)
                {
                    // One paint object is reused and only its colour changes per stroke. The
                    // 5-pixel width is in canvas pixels.
                    paint.Color = temporaryDrawingPath.Value.Color;
                    canvas.DrawPath(temporaryDrawingPath.Value.Path, paint);
                }

                // Draw completed drawing paths
                foreach (var completedDrawingPath in completedDrawingPaths)
                {
                    paint.Color = completedDrawingPath.Color;
                    canvas.DrawPath(completedDrawingPath.Path, paint);
                }

                // The old snapshot is disposed before the new one replaces it, so only one native
                // image is held. The snapshot includes the background, so an upload sends the
                // composite.
                DisposeSKImageSnapshot();

                skImage = e.Surface.Snapshot();
                paint.Dispose();
            }

        }

        void canvasView_Touch(object sender, SKTouchEventArgs e)
        {
            switch (e.ActionType)
            {
                case SKTouchAction.Pressed:
                     // The colour is fixed when a stroke starts. Picking another colour afterwards
                     // does not recolour strokes already drawn.
                     if (!temporaryDrawingPaths.ContainsKey(e.Id))
                    {
                        var path = new SKPath();
                        path.MoveTo(e.Location);
                        var skDrawingPathData = new SKDrawingPathData
                        {
                            Path = path,
                            Color = GetDrawingColor()
                        };
                        temporaryDrawingPaths.Add(e.Id, skDrawingPathData);
                    }
                    break;
                case SKTouchAction.Moved:
                    // Move events without contact are ignored and do not extend the stroke.
                    if (e.InContact && temporaryDrawingPaths.ContainsKey(e.Id))
                    {
                        temporaryDrawingPaths[e.Id].Path.LineTo(e.Location);
                    }
                    break;
                case SKTouchAction.Released:
                    if (temporaryDrawingPaths.ContainsKey(e.Id))
                    {
                        // The Contains check keeps a stroke object from being added to the
                        // finished list twice.
                        if (!completedDrawingPaths.Contains(temporaryDrawingPaths[e.Id]))
                        {
                            completedDrawingPaths.Add(temporaryDrawingPaths[e.Id]);
                        }

                        temporaryDrawingPaths.Remove(e.Id);
                    }
                    break;
                // A cancelled touch drops its stroke without keeping it, and disposes its path.
                case SKTouchAction.Cancelled:
                    {
                        if (temporaryDrawingPaths.ContainsKey(e.Id))
                        {
                            temporaryDrawingPaths[e.Id].Path.Dispose();
                            temporaryDrawingPaths.Remove(e.Id);
                        }
                        break;
                    }
            }

            // A repaint is requested only for events that report contact.
            if (e.InContact)
            {
                (sender as SKCanvasView).InvalidateSurface();
            }
            // SKCanvasView delivers the later Moved and Released events of a touch only when the
            // earlier ones are marked handled.
            e.Handled = true;
        }

        void btnUpdateDrawing_Clicked(object sender, EventArgs e)
        {
            // A snapshot exists only after at least one paint with an answer selected.
            if (skImage != null && selectedDrawingAnswer != null)
            {
                // SKImage.Encode with no arguments produces PNG, which matches the .png name
                // generated below.
                var skImageData = skImage.Encode();
                
                var stream = skImageData.AsStream();
                // An answer that already has a drawing keeps its existing file name. Only an
                // answer without one gets a new GUID-based name.
                var fileName = string.IsNullOrEmpty(selectedDrawingAnswer.DrawingStorageUrl)
                    ? $"{Guid.NewGuid()}.png"
                    : selectedDrawingAnswer.DrawingStorageUrl.ToFileName();

                // The stream is disposed inside the callback because the upload reads it. If the
                // upload fails, the URL is unchanged and the drawing area stays open.
                checklistEntryViewModel.UploadDrawingImage(fileName, stream, (result) =>
                {
                    if (result != null && result.Uploaded && !string.IsNullOrEmpty(result.FileUrl))
                    {
                        selectedDrawingAnswer.DrawingStorageUrl = result.FileUrl;

                        checklistEntryViewModel.ShowDrawingArea = false;
                    }

                    stream.Dispose();
                });
            }
        }

        /// <summary>
        /// Cancel discards strokes and the snapshot but keeps the background bitmap, so the repaint
        /// shows the bare image again.
        /// </summary>
        void btnCancelDrawing_Clicked(object sender, EventArgs e)
        {
            DisposeDrawingPaths();
            DisposeSKImageSnapshot();
            canvasView.InvalidateSurface();
        }

        /// <summary>
        /// Clear drops everything and reloads with clearCanvas true, which uses the question's base
        /// image instead of the answer's saved drawing.
        /// </summary>
        void btnClearDrawing_Clicked(object sender, EventArgs e)
        {
            DisposeDrawing();
            LoadCanvas(true);
        }

        /// <summary>
        /// Close discards the drawing without uploading it.
        /// </summary>
        void btnCloseDrawing_Clicked(object sender, EventArgs e)
        {
            DisposeDrawing();
            checklistEntryViewModel.ShowDrawingArea = false;
        }

        void LoadCanvas(bool clearCanvas)
        {
            // Busy is cleared in the image callback or directly when there is no image to fetch.
            checklistEntryViewModel.Busy = true;

            var drawingStorageUrl = string.Empty;
            if (clearCanvas)
            {
                drawingStorageUrl = selectedDrawingAnswer.QuestionDrawingStorageUrl;
            }
            else
            {
                // If the answer has a saved drawing URL, that is loaded. Otherwise the question's
                // base image URL is used, which may itself be empty.
                drawingStorageUrl = string.IsNullOrEmpty(selectedDrawingAnswer.DrawingStorageUrl) ? selectedDrawingAnswer.QuestionDrawingStorageUrl : selectedDrawingAnswer.DrawingStorageUrl;
            }

            if (!string.IsNullOrEmpty(drawingStorageUrl))
            {
                // AnswerImage is true only when the URL being fetched is the answer's own saved
                // drawing, as opposed to the question's base image.
                var imageRequest = new DrawingImageRequest
                {
                    FileName = drawingStorageUrl.ToFileName(),
                    AnswerImage = drawingStorageUrl.Equals(selectedDrawingAnswer.DrawingStorageUrl)
                };
                checklistEntryViewModel.GetDrawingImage(imageRequest, (content) =>
                {
                    // Null content leaves drawingBitmapImage null, so the canvas shows only white
                    // and strokes.
                    if (content != null)
                    {
                        using (MemoryStream ms = new MemoryStream(content))
                        {
                			ms.Seek(0, SeekOrigin.Begin);
                            drawingBitmapImage = SKBitmap.Decode(ms);
                        }
                    }

                    canvasView.InvalidateSurface();
                    checklistEntryViewModel.Busy = false;
                });
            }
            else
            {
                canvasView.InvalidateSurface();
                checklistEntryViewModel.Busy = false;
            }
        }

        /// <summary>
        /// The pen colour comes from the selected palette entry first, then the answer's stored
        /// colour, then red. For example, a palette value that fails to parse with an answer colour
        /// of "#0000FF" gives blue, and if both fail the result is red.
        /// </summary>
        SKColor GetDrawingColor()
        {
            var color = SKColors.Red;
            var colorParsed = false;
            if (checklistEntryViewModel.SelectedSKColor.HasValue())
            {
                colorParsed = SKColor.TryParse(checklistEntryViewModel.SelectedSKColor.Value, out color);
            }
            if (!colorParsed && !string.IsNullOrEmpty(selectedDrawingAnswer.DrawingColor))
            {
                colorParsed = SKColor.TryParse(selectedDrawingAnswer.DrawingColor, out color);
            }
            if (!colorParsed)
            {
                color = SKColors.Red;
            }

            return color;
        }

        /// <summary>
        /// DisposeDrawing releases the background bitmap as well as what DisposeDrawingPaths and
        /// DisposeSKImageSnapshot free. The field is nulled so painting skips the disposed bitmap.
        /// </summary>
        void DisposeDrawing()
        {
            if (drawingBitmapImage != null)
            {
                drawingBitmapImage.Dispose();
                drawingBitmapImage = null;
            }
            DisposeDrawingPaths();
            DisposeSKImageSnapshot();
        }

        /// <summary>
        /// Each native SKPath is disposed before its list or dictionary is cleared. After clearing,
        /// the next paint shows no strokes.
        /// </summary>
        void DisposeDrawingPaths()
        {
            foreach (var completedDrawingPath in completedDrawingPaths)
            {
                if (completedDrawingPath != null)
                {
                    completedDrawingPath.Path.Dispose();
                }
            }

            completedDrawingPaths.Clear();

            foreach (var temporaryDrawingPath in temporaryDrawingPaths)
            {
                if (temporaryDrawingPath.Value != null)
                {
                    temporaryDrawingPath.Value.Path.Dispose();
                }
            }

            temporaryDrawingPaths.Clear();
        }

        /// <summary>
        /// Nulling the field after disposal keeps later calls from disposing or encoding a released
        /// image.
        /// </summary>
        void DisposeSKImageSnapshot()
        {
            if (skImage != null)
            {
                skImage.Dispose();
                skImage = null;
            }
        }

        #endregion        
    }
}
