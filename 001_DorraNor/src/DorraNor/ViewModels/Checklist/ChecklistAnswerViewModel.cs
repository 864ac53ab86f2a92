/*
 * Presents one checklist question and its answer to the UI, converting between a
 * ChecklistAnswerModel and typed, validatable values chosen by the answer's data type. Update
 * loads a model in order (choices, photos, then the typed value) with Updating set so change
 * handlers stay quiet, and GetData builds a model back from the current state. When a value
 * changes, OnAnswerValueChanged makes sibling answers and other sections whose visibility hangs on
 * this question re-evaluate, and SetVisibility rebuilds the validation rules. Photos are captured
 * or picked and uploaded at once before being listed. A question document is downloaded to the
 * cache directory and opened. The parent section supplies edit rights, sibling answers, the
 * checklist id and the busy indicator.
 */
using MvvmHelpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
using Plugin.Media;
using Plugin.Connectivity;
using Plugin.Settings;
using Plugin.Media.Abstractions;
using DorraNor.Models;
using DorraNor.Services;
using DorraNor.Validations;
using RennoNia.Models;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;
using RennoNia.Models.Document;
using RennoNia.Models.Enums;
using RennoNia.Models.Extensions;

namespace DorraNor.ViewModels.Checklist
{
    /// <summary>
    /// View model for a single answer row. An instance is usable only after the constructor has run
    /// Initialize; Update is what fills it from a stored model.
    /// </summary>
    public class ChecklistAnswerViewModel : ViewModelBase
    {
        /// <summary>
        /// Parent section. It is read for CanEdit, the sibling Answers list, ChecklistId,
        /// IsVisible, the entry's section list and SetBusy during uploads and downloads.
        /// </summary>
        private readonly ChecklistSectionViewModel section;
        /// <summary>
        /// Created per answer and used only for its checklistController, which performs the photo
        /// upload and the document download.
        /// </summary>
        private readonly ApplicationModule.ApplicationContext applicationContext;

        /// <summary>
        /// The section must not be null: visibility, validation rules, uploads and downloads all
        /// dereference it.
        /// </summary>
        public ChecklistAnswerViewModel(ChecklistSectionViewModel section)
        {
            this.section = section;

            applicationContext = new ApplicationModule.ApplicationContext();

            // Initialize must run here because Update, SetValue and GetData dereference the
            // Validatable wrappers and AnswerPhotos without null checks.
            Initialize();
        }

        public int? ChecklistAnswerId { get; set; }
        public int? ChecklistSectionId { get; set; }
        public short? SortOrder { get; set; }
        public int? ChecklistTemplateSectionId { get; set; }
        public int ChecklistQuestionId { get; set; }
        public LinkedItem ChecklistQuestion { get; set; }
        public string QuestionText { get; set; }
        public string AdditionalLabel { get; set; }
        /// <summary>
        /// Drives EditorHeight in Update: each line is given 25 units, so the value sizes the
        /// multi-line text editor.
        /// </summary>
        public byte? TextLines { get; set; }

        private int editorHeight;
        /// <summary>
        /// Height for the text editor, computed in Update from TextLines; raises change only when
        /// the value differs.
        /// </summary>
        public int EditorHeight
        {
            get => editorHeight;
            set
            {
                if (editorHeight == value) return;

                editorHeight = value;

                OnPropertyChanged();
            }
        }

        private byte? checklistAnswerTypeId;
        /// <summary>
        /// Numeric data type of the answer. Every switch converts it with
        /// ToEnumValue&lt;DataTypes&gt;() after reading .Value, so it must be set before
        /// UpdateAnswerChoices (with choices), GetData, GetAnswerValueAsString, SetValidationRules
        /// or ClearValue, or the nullable read throws InvalidOperationException.
        /// </summary>
        public byte? ChecklistAnswerTypeId
        {
            get => checklistAnswerTypeId;
            set
            {
                if (Nullable.Equals(checklistAnswerTypeId, value)) return;

                checklistAnswerTypeId = value;

                OnPropertyChanged();
            }
        }

        private int? checklistMultiChoiceId;
        public int? ChecklistMultiChoiceId
        {
            get => checklistMultiChoiceId;
            set
            {
                if (Nullable.Equals(checklistMultiChoiceId, value)) return;

                checklistMultiChoiceId = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Conditional display: when VisibleQuestionId is set, SetVisibility shows this answer only
        /// while the sibling answer for that question renders exactly VisibleAnswerValue via
        /// GetAnswerValueAsString.
        /// </summary>
        public int? VisibleQuestionId { get; set; }
        public string VisibleAnswerValue { get; set; }

        private bool isRequired;
        public bool IsRequired
        {
            get => isRequired;
            set
            {
                if (isRequired == value) return;

                isRequired = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Range settings are copied into the NumberValidationRule built by SetValidationRules;
        /// they have no effect for non-number answers.
        /// </summary>
        public bool IsRangeRequired { get; set; }
        public decimal? MinimumValue { get; set; }
        public decimal? MaximumValue { get; set; }
        public string RangeWarning { get; set; }
        public bool AllowDecimal { get; set; }
        public bool AllowPhotos { get; set; }
        public bool AllowChecklistCameraRoll { get; set; }
        /// <summary>
        /// Minimum photo count checked by Validate. HasRequiredPhotos is derived from it in Update:
        /// null compares as false, so a null or zero count yields false.
        /// </summary>
        public short? RequiredPhotos { get; set; }
        public bool HasRequiredPhotos { get; set; }
        public string DefaultValue { get; set; }

        private bool isSignatureEnabled;
        public bool IsSignatureEnabled
        {
            get => isSignatureEnabled;
            set
            {
                if (isSignatureEnabled == value) return;

                isSignatureEnabled = value;

                OnPropertyChanged();
            }
        }

        private bool isVisible;
        /// <summary>
        /// Starts false, so the first SetVisibility call that finds the answer visible counts as a
        /// change and builds its validation rules.
        /// </summary>
        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (isVisible == value) return;

                isVisible = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the answer for Text, TextMultiLine and UniqueId types; each typed wrapper below is
        /// used only for its own data types.
        /// </summary>
        private Validatable<string> textValue;
        public Validatable<string> TextValue
        {
            get => textValue;
            set
            {
                if (Equals(textValue, value)) return;

                textValue = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Tickbox value, written and read through ToNumericStringValue/ToBooleanValue so it
        /// round-trips as a string in the model's Answer.
        /// </summary>
        private Validatable<bool> booleanValue;
        public Validatable<bool> BooleanValue
        {
            get => booleanValue;
            set
            {
                if (Equals(booleanValue, value)) return;

                booleanValue = value;

                OnPropertyChanged();
            }
        }

        private Validatable<decimal?> numberValue;
        public Validatable<decimal?> NumberValue
        {
            get => numberValue;
            set
            {
                if (Equals(numberValue, value)) return;

                numberValue = value;

                OnPropertyChanged();
            }
        }

        private Validatable<DateTime?> dateValue;
        public Validatable<DateTime?> DateValue
        {
            get => dateValue;
            set
            {
                if (Equals(dateValue, value)) return;

                dateValue = value;

                OnPropertyChanged();
            }
        }

        private Validatable<TimeSpan?> timeValue;
        public Validatable<TimeSpan?> TimeValue
        {
            get => timeValue;
            set
            {
                if (Equals(timeValue, value)) return;

                timeValue = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Signature image bytes; the signatory's name travels separately in SignatoryName and the
        /// stroke list in SignaturePoints.
        /// </summary>
        private Validatable<byte[]> signature;
        public Validatable<byte[]> Signature
        {
            get => signature;
            set
            {
                if (Equals(signature, value)) return;

                signature = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Stroke points of the signature. GetData serializes them to JSON for the model and
        /// SetValue deserializes them back; SignatureChangedCommand replaces them with each new
        /// drawing.
        /// </summary>
        public IEnumerable<Point> SignaturePoints { get; set; }

        private string signatoryName;
        public string SignatoryName
        {
            get => signatoryName;
            set
            {
                if (string.Equals(signatoryName, value)) return;

                signatoryName = value;

                OnPropertyChanged();
            }
        }

        private string drawingStorageUrl;
        /// <summary>
        /// Unlike the other setters there is no equality check, so assigning even the same URL
        /// raises change for this property and DrawingDisplayUrl; because DrawingDisplayUrl gets a
        /// fresh time stamp on every read, this makes bound images reload.
        /// </summary>
        public string DrawingStorageUrl
        {
            get => drawingStorageUrl;
            set
            {
                drawingStorageUrl = value;

                OnPropertyChanged(nameof(DrawingDisplayUrl));
                OnPropertyChanged();
            }
        }

        private string questionDrawingStorageUrl;
        /// <summary>
        /// Drawing URL attached to the question itself; DrawingDisplayUrl falls back to it when the
        /// answer has no drawing of its own.
        /// </summary>
        public string QuestionDrawingStorageUrl
        {
            get => questionDrawingStorageUrl;
            set
            {
                if (string.Equals(questionDrawingStorageUrl, value)) return;

                questionDrawingStorageUrl = value;

                OnPropertyChanged(nameof(DrawingDisplayUrl));
                OnPropertyChanged();
            }
        }

        private string drawingColor;
        public string DrawingColor
        {
            get => drawingColor;
            set
            {
                if (string.Equals(drawingColor, value)) return;

                drawingColor = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Prefers the answer's drawing and falls back to the question's. A non-empty URL gets a
        /// "?bust=" suffix with the current local time, so each read differs and image caches are
        /// bypassed; for example a question URL "d.png" with no answer drawing reads as
        /// "d.png?bust=" plus the time. Null or empty is returned unchanged.
        /// </summary>
        public string DrawingDisplayUrl
        {
            get
            {
                var url = string.IsNullOrEmpty(DrawingStorageUrl) ? QuestionDrawingStorageUrl : DrawingStorageUrl;
                if (!string.IsNullOrEmpty(url))
                {
                    url += "?bust=" + DateTime.Now.ToString();
                }
                return url;
            }
        }

        private string documentFileName;
        /// <summary>
        /// Name of the question's attached document; it is also the cache file name used by
        /// DownloadChecklistQuestionDocument, and both document commands do nothing while it is
        /// empty.
        /// </summary>
        public string DocumentFileName
        {
            get => documentFileName;
            set
            {
                if (string.Equals(documentFileName, value)) return;

                documentFileName = value;

                OnPropertyChanged();
            }
        }

        private Validatable<PhraseItemViewModel> selectedChoice;
        /// <summary>
        /// Current choice for DropDownList answers. SetValue picks it from AnswerChoices by
        /// matching Id, so AnswerChoices must be filled first.
        /// </summary>
        public Validatable<PhraseItemViewModel> SelectedChoice
        {
            get => selectedChoice;
            set
            {
                if (Equals(selectedChoice, value)) return;

                selectedChoice = value;

                OnPropertyChanged();
            }
        }

        private Validatable<ObservableRangeCollection<PhraseItemViewModel>> answerChoices;
        /// <summary>
        /// All choices for MultiSelectTickBoxes, OptionButtons and DropDownList answers. Initialize
        /// gives it an empty collection that is later refilled in place with ReplaceRange, never
        /// replaced.
        /// </summary>
        public Validatable<ObservableRangeCollection<PhraseItemViewModel>> AnswerChoices
        {
            get => answerChoices;
            set
            {
                if (Equals(answerChoices, value)) return;

                answerChoices = value;

                OnPropertyChanged();
            }
        }

        private ObservableRangeCollection<ChecklistAnswerPhotoViewModel> answerPhotos;
        /// <summary>
        /// Uploaded photos. Initialize subscribes AnswerPhotosChanged to this collection, so
        /// assigning a new collection here would leave PhotosCount and HasPhotos unsynchronised.
        /// </summary>
        public ObservableRangeCollection<ChecklistAnswerPhotoViewModel> AnswerPhotos
        {
            get => answerPhotos;
            set
            {
                if (Equals(answerPhotos, value)) return;

                answerPhotos = value;

                OnPropertyChanged();
            }
        }

        private bool hasPhotos;
        public bool HasPhotos
        {
            get => hasPhotos;
            set
            {
                if (hasPhotos == value) return;

                hasPhotos = value;

                OnPropertyChanged();
            }
        }

        private int photosCount;
        /// <summary>
        /// Kept equal to AnswerPhotos.Count by AnswerPhotosChanged; not set anywhere else.
        /// </summary>
        public int PhotosCount
        {
            get => photosCount;
            set
            {
                if (photosCount == value) return;

                photosCount = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only while Update runs; OnAnswerValueChanged checks it so loading a model does not
        /// trigger visibility cascades through other answers and sections.
        /// </summary>
        public bool Updating { get; set; }
        public bool UpdatingSignature { get; set; }

        private bool canEdit;
        /// <summary>
        /// Copied from the section at the end of every Update.
        /// </summary>
        public bool CanEdit
        {
            get => canEdit;
            set
            {
                if (canEdit == value) return;

                canEdit = value;

                OnPropertyChanged();
            }
        }

        private ICommand startCameraCommand;
        public ICommand StartCameraCommand
        {
            get => startCameraCommand;
            set
            {
                if (Equals(startCameraCommand, value)) return;

                startCameraCommand = value;

                OnPropertyChanged();
            }
        }

        private ICommand pickPictureCommand;
        public ICommand PickPictureCommand
        {
            get => pickPictureCommand;
            set
            {
                if (Equals(pickPictureCommand, value)) return;

                pickPictureCommand = value;

                OnPropertyChanged();
            }
        }

        private ICommand signatureChangedCommand;
        public ICommand SignatureChangedCommand
        {
            get => signatureChangedCommand;
            set
            {
                if (Equals(signatureChangedCommand, value)) return;

                signatureChangedCommand = value;

                OnPropertyChanged();
            }
        }

        private ICommand editSignatureCommand;
        public ICommand EditSignatureCommand
        {
            get => editSignatureCommand;
            set
            {
                if (Equals(editSignatureCommand, value)) return;

                editSignatureCommand = value;

                OnPropertyChanged();
            }
        }

        private ICommand clearAnswerValueCommand;
        public ICommand ClearAnswerValueCommand
        {
            get => clearAnswerValueCommand;
            set
            {
                if (Equals(clearAnswerValueCommand, value)) return;

                clearAnswerValueCommand = value;

                OnPropertyChanged();
            }
        }

        private ICommand loadChecklistQuestionDocumentCommand;
        public ICommand LoadChecklistQuestionDocumentCommand
        {
            get => loadChecklistQuestionDocumentCommand;
            set
            {
                if (Equals(loadChecklistQuestionDocumentCommand, value)) return;

                loadChecklistQuestionDocumentCommand = value;

                OnPropertyChanged();
            }
        }

        private ICommand openChecklistQuestionDocumentCommand;
        public ICommand OpenChecklistQuestionDocumentCommand
        {
            get => openChecklistQuestionDocumentCommand;
            set
            {
                if (Equals(openChecklistQuestionDocumentCommand, value)) return;

                openChecklistQuestionDocumentCommand = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Loads a stored answer into this view model. The order matters: ChecklistAnswerTypeId is
        /// assigned before UpdateAnswerChoices reads it, and choices are loaded before SetValue
        /// looks up the dropdown selection among them. Updating wraps the whole load.
        /// </summary>
        public void Update(ChecklistAnswerModel model)
        {
            Updating = true;

            ChecklistAnswerId = model.ChecklistAnswerId;
            ChecklistSectionId = model.ChecklistSectionId;
            SortOrder = model.SortOrder;
            ChecklistTemplateSectionId = model.ChecklistTemplateSectionId;
            ChecklistQuestionId = model.ChecklistQuestionId;
            ChecklistQuestion = model.ChecklistQuestion;
            QuestionText = model.QuestionText;
            AdditionalLabel = model.AdditionalLabel;
            TextLines = model.TextLines;
            DrawingStorageUrl = model.DrawingStorageUrl;
            DocumentFileName = model.DocumentFileName;
            // Example: TextLines 3 gives 3 * 25 + 20 = 95; no TextLines gives 50 + 20 = 70.
            EditorHeight = (model.TextLines.HasValue ? model.TextLines.Value * 25 : 50) + 20;
            ChecklistAnswerTypeId = model.ChecklistAnswerTypeId;
            ChecklistMultiChoiceId = model.ChecklistMultiChoiceId;
            VisibleQuestionId = model.VisibleQuestionId;
            VisibleAnswerValue = model.VisibleAnswerValue;
            IsRequired = model.IsRequired;
            IsRangeRequired = model.IsRangeRequired;
            MinimumValue = model.MinimumValue;
            MaximumValue = model.MaximumValue;
            RangeWarning = model.RangeWarning;
            AllowDecimal = model.AllowDecimal;
            AllowPhotos = model.AllowPhotos;
            AllowChecklistCameraRoll = model.AllowChecklistCameraRoll;
            RequiredPhotos = model.RequiredPhotos;
            // Lifted comparison on a nullable short: null > 0 is false, so no requirement means
            // HasRequiredPhotos is false.
            HasRequiredPhotos = RequiredPhotos > 0;
            DefaultValue = model.DefaultValue;
            QuestionDrawingStorageUrl = model.QuestionDrawingStorageUrl;
            DrawingColor = model.DrawingColor;

            // Create new choices
            UpdateAnswerChoices(model.AnswerChoices);

            // Set the photos
            UpdateAnswerPhotos(model.Photos);

            // Set the value for the answer
            SetValue(model);

            // Set the can edit
            CanEdit = section.CanEdit;

            Updating = false;
        }

        /// <summary>
        /// Rebuilds the choice list from models, replacing the existing items in one ReplaceRange
        /// call. A null list empties the choices. For tick box and option button types each new
        /// item reports selection changes to OnAnswerValueChanged, so ticking a box can change
        /// dependent visibility.
        /// </summary>
        public void UpdateAnswerChoices(List<PhraseItemModel> models)
        {
            var phraseItems = new List<PhraseItemViewModel>();

            if (models != null)
            {
                // Read only when there are models; the answer type must already be set at this
                // point, as Update guarantees.
                int dataType = ChecklistAnswerTypeId.Value;

                foreach (var model in models)
                {
                    var phraseItem = new PhraseItemViewModel();

                    phraseItem.Update(model);

                    phraseItems.Add(phraseItem);

                    if (dataType.ToEnumValue<DataTypes>() == DataTypes.MultiSelectTickBoxes || dataType.ToEnumValue<DataTypes>() == DataTypes.OptionButtons)
                    {
                        phraseItem.OnSelectionChanged = OnAnswerValueChanged;
                    }
                }
            }
            
            // Refills the collection created in Initialize rather than assigning a new one, so
            // bindings to AnswerChoices.Value keep the same instance.
            AnswerChoices.Value.ReplaceRange(phraseItems);
        }

        /// <summary>
        /// Replaces all photos with view models built from models; null gives an empty list.
        /// ReplaceRange raises a collection change, so PhotosCount and HasPhotos follow.
        /// </summary>
        public void UpdateAnswerPhotos(List<ChecklistAnswerPhotoModel> models)
        {
            var viewModels = new List<ChecklistAnswerPhotoViewModel>();

            if (models != null)
            {
                foreach (var model in models)
                {
                    var viewModel = new ChecklistAnswerPhotoViewModel();

                    viewModel.Update(model);

                    viewModels.Add(viewModel);
                }
            }

            AnswerPhotos.ReplaceRange(viewModels);
        }

        /// <summary>
        /// Builds a model from the current state for saving. Configuration fields are copied
        /// unconditionally; the typed answer is written only while the answer is visible, and
        /// photos and choices are always included.
        /// </summary>
        public ChecklistAnswerModel GetData()
        {
            var data = new ChecklistAnswerModel
            {
                ChecklistAnswerId = ChecklistAnswerId,
                ChecklistSectionId = ChecklistSectionId,
                SortOrder = SortOrder,
                ChecklistTemplateSectionId = ChecklistTemplateSectionId,
                ChecklistQuestionId = ChecklistQuestionId,
                QuestionText = QuestionText,
                AdditionalLabel = AdditionalLabel,
                TextLines = TextLines,
                DrawingStorageUrl = DrawingStorageUrl,
                QuestionDrawingStorageUrl = QuestionDrawingStorageUrl,
                DrawingColor = DrawingColor,
                ChecklistAnswerTypeId = ChecklistAnswerTypeId,
                ChecklistMultiChoiceId = ChecklistMultiChoiceId,
                VisibleQuestionId = VisibleQuestionId,
                VisibleAnswerValue = VisibleAnswerValue,
                IsRequired = IsRequired,
                IsRangeRequired = IsRangeRequired,
                MinimumValue = MinimumValue,
                MaximumValue = MaximumValue,
                RangeWarning = RangeWarning,
                AllowDecimal = AllowDecimal,
                AllowPhotos = AllowPhotos,
                AllowChecklistCameraRoll = AllowChecklistCameraRoll,
                RequiredPhotos = RequiredPhotos,
                DefaultValue = DefaultValue,
                DocumentFileName = DocumentFileName
            };

            // Throws if the answer type was never set; GetData therefore assumes Update has run.
            int dataType = ChecklistAnswerTypeId.Value;

            // A hidden answer contributes no Answer, binary or multi-choice id, so values entered
            // before it was hidden are dropped from the saved model.
            if (IsVisible)
            {
                switch (dataType.ToEnumValue<DataTypes>())
                {
                    case DataTypes.Text:
                    case DataTypes.TextMultiLine:
                    case DataTypes.UniqueId:
                        data.Answer = TextValue.Value;
                        break;

                    // An empty number leaves Answer unset; ToString uses the current culture,
                    // which SetValue's decimal.TryParse also uses, so the value round-trips on the
                    // same device.
                    case DataTypes.Number:
                        if (NumberValue.Value.HasValue)
                        {
                            data.Answer = NumberValue.Value.ToString();
                        }
                        break;

                    case DataTypes.Date:

                        if (DateValue.Value.HasValue)
                        {
                            data.Answer = DateValue.Value.ToDateString();
                        }

                        break;

                    case DataTypes.Time:

                        if (TimeValue.Value.HasValue)
                        {
                            data.Answer = TimeValue.Value.ToTimeString(RennoNia.Models.Constants.TimeSpanFormatHHmm);
                        }

                        break;

                    case DataTypes.Tickbox:
                        data.Answer = BooleanValue.Value.ToNumericStringValue();
                        break;

                    // Only the first selected choice's Id is stored. Multi-select tick boxes have
                    // no case here: their selections travel through the Selected flags in
                    // data.AnswerChoices below.
                    case DataTypes.OptionButtons:

                        var selectedItem = AnswerChoices.Value.FirstOrDefault(c => c.Selected);

                        if (selectedItem != null)
                        {
                            data.ChecklistMultiChoiceAnswerId = selectedItem.Id;
                        }

                        break;

                    case DataTypes.DropDownList:

                        if (SelectedChoice.Value != null)
                        {
                            data.ChecklistMultiChoiceAnswerId = SelectedChoice.Value.Id;
                        }

                        break;

                    // Signature answers store the signatory name as text, the image as binary and
                    // the strokes as JSON, matching what SetValue reads back.
                    case DataTypes.Signature:

                        data.Answer = SignatoryName;
                        data.AnswerBinary = Signature.Value;

                        if (SignaturePoints != null)
                        {
                            data.SignaturePoints = JsonConvert.SerializeObject(SignaturePoints);
                        }

                        break;
                }
            }

            // Every choice is included whatever the type; for hidden answers each choice is sent
            // deselected so hidden selections do not persist.
            data.AnswerChoices = new List<PhraseItemModel>();

            foreach (var choice in AnswerChoices.Value)
            {
                var model = choice.GetData();

                if (!IsVisible)
                {
                    model.Selected = false;
                }

                data.AnswerChoices.Add(model);
            }

            // Photos are sent even for hidden answers; Validate is the only place that ties photos
            // to visibility.
            data.Photos = new List<ChecklistAnswerPhotoModel>();

            foreach (var item in AnswerPhotos)
            {
                data.Photos.Add(item.GetData());
            }

            return data;
        }

        /// <summary>
        /// Recomputes whether this answer is shown. With no controlling question, or when that
        /// question's answer is not in the section, the answer is visible. Otherwise it is visible
        /// only when the controlling answer's string equals VisibleAnswerValue exactly. Example: if
        /// the dropdown answer for the controlling question has Value "Yes" and VisibleAnswerValue
        /// is "Yes", the answer shows; "No" hides it.
        /// </summary>
        public void SetVisibility()
        {
            var visible = true;

            if (VisibleQuestionId.HasValue)
            {
                // SingleOrDefault throws InvalidOperationException if two answers in the section
                // share the controlling question id.
                var answer = section.Answers.SingleOrDefault(a => a.ChecklistQuestionId == VisibleQuestionId);

                if (answer != null)
                {
                    visible = answer.GetAnswerValueAsString() == VisibleAnswerValue;
                }
            }

            // Rules are rebuilt only on an actual change, because SetValidationRules makes rules
            // depend on IsVisible.
            if (visible != IsVisible)
            {
                IsVisible = visible;

                SetValidationRules();
            }
        }

        /// <summary>
        /// Adds a photo-count check after the base validation succeeds, only for visible answers
        /// that allow photos. Example: RequiredPhotos 2 with one photo sets the message "Minimum 2
        /// photos are required." and returns false; a RequiredPhotos of 0 can never fail.
        /// </summary>
        public override bool Validate()
        {
            var isValid = base.Validate();

            if (isValid && IsVisible && AllowPhotos)
            {
                if (RequiredPhotos.HasValue)
                {
                    if (AnswerPhotos == null || AnswerPhotos.Count < RequiredPhotos.Value)
                    {
                        SetMessage($"Minimum {RequiredPhotos.Value} photos are required.", true);

                        isValid = false;
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Renders the answer as the string that SetVisibility compares against VisibleAnswerValue.
        /// Returns null when nothing is chosen or the type has no case here, such as UniqueId or
        /// Signature.
        /// </summary>
        public string GetAnswerValueAsString()
        {
            string value = null;

            int dataType = ChecklistAnswerTypeId.Value;
            switch (dataType.ToEnumValue<DataTypes>())
            {
                case DataTypes.Text:
                case DataTypes.TextMultiLine:

                    value = TextValue.Value;

                    break;

                case DataTypes.Number:

                    if (NumberValue.Value.HasValue)
                    {
                        value = NumberValue.Value.ToString();
                    }

                    break;

                case DataTypes.Date:

                    if (DateValue.Value.HasValue)
                    {
                        value = DateValue.Value.ToDateString();
                    }

                    break;

                case DataTypes.Time:

                    if (TimeValue.Value.HasValue)
                    {
                        value = TimeValue.Value.ToTimeString(RennoNia.Models.Constants.TimeSpanFormatHHmm);
                    }

                    break;

                case DataTypes.Tickbox:

                    value = BooleanValue.Value.ToNumericStringValue();

                    break;

                // Joins the selected choice values with commas in collection order, without
                // spaces. Example: choices A, B, C with A and C selected give "A,C"; none selected
                // gives null.
                case DataTypes.MultiSelectTickBoxes:

                    foreach (var item in AnswerChoices.Value)
                    {
                        if (item.Selected == true)
                        {
                            if (string.IsNullOrEmpty(value))
                            {
                                value = item.Value;
                            }
                            else
                            {
                                value = $"{value},{item.Value}";
                            }
                        }
                    }

                    break;

                case DataTypes.OptionButtons:

                    var selectedItem = AnswerChoices.Value.FirstOrDefault(c => c.Selected);

                    // An empty choice value is treated as no answer, so null rather than an empty
                    // string is returned.
                    if (selectedItem != null && !string.IsNullOrEmpty(selectedItem.Value))
                    {
                        value = selectedItem.Value;
                    }

                    break;

                case DataTypes.DropDownList:

                    if (SelectedChoice.Value != null && !string.IsNullOrEmpty(SelectedChoice.Value.Value))
                    {
                        value = SelectedChoice.Value.Value;
                    }

                    break;
            }

            return value;
        }

        /// <summary>
        /// Clears every rule on all eight wrappers, then adds rules only for the current data type
        /// and only when both this answer and its section are visible, so hidden answers never
        /// block validation.
        /// </summary>
        public void SetValidationRules()
        {
            TextValue.ClearValidationRules();
            BooleanValue.ClearValidationRules();
            NumberValue.ClearValidationRules();
            DateValue.ClearValidationRules();
            TimeValue.ClearValidationRules();
            Signature.ClearValidationRules();
            SelectedChoice.ClearValidationRules();
            AnswerChoices.ClearValidationRules();

            if (IsVisible && section.IsVisible)
            {
                int dataType = ChecklistAnswerTypeId.Value;
                switch (dataType.ToEnumValue<DataTypes>())
                {
                    case DataTypes.Text:
                    case DataTypes.TextMultiLine:

                        if (IsRequired)
                        {
                            TextValue.ValidationRules.Add(new RequiredValidationRule<string> { DataType = DataTypes.Text, Error = "Answer is required." });
                        }

                        break;

                    case DataTypes.Number:

                        if (IsRequired)
                        {
                            NumberValue.ValidationRules.Add(new RequiredValidationRule<decimal?> { DataType = DataTypes.Number, Error = "Answer is required." });
                        }

                        // Added even when the answer is optional, so an entered number is still
                        // checked for decimals and, when IsRangeRequired, against MinimumValue and
                        // MaximumValue with RangeWarning as the range message.
                        NumberValue.ValidationRules.Add(new NumberValidationRule<decimal?>
                        {
                            DataType = DataTypes.Number,
                            AllowDecimal = AllowDecimal,
                            ValidateRange = IsRangeRequired,
                            MinValue = MinimumValue,
                            MaxValue = MaximumValue,
                            RangeError = RangeWarning,
                            Error = "Invalid number value."
                        });

                        break;

                    case DataTypes.Date:

                        if (IsRequired)
                        {
                            DateValue.ValidationRules.Add(new RequiredValidationRule<DateTime?> { DataType = DataTypes.Date, Error = "Answer is required." });
                        }

                        break;

                    case DataTypes.Time:

                        if (IsRequired)
                        {
                            TimeValue.ValidationRules.Add(new RequiredValidationRule<TimeSpan?> { DataType = DataTypes.Time, Error = "Answer is required." });
                        }

                        break;

                    // Multi-select and option buttons validate the whole choices collection; only
                    // the error text differs between the two cases.
                    case DataTypes.MultiSelectTickBoxes:

                        if (IsRequired)
                        {
                            AnswerChoices.ValidationRules.Add(new RequiredValidationRule<ObservableRangeCollection<PhraseItemViewModel>>()
                            {
                                DataType = DataTypes.MultiSelectTickBoxes,
                                Error = "Selection of at least one option is required."
                            });
                        }

                        break;

                    case DataTypes.OptionButtons:

                        if (IsRequired)
                        {
                            AnswerChoices.ValidationRules.Add(new RequiredValidationRule<ObservableRangeCollection<PhraseItemViewModel>> { DataType = DataTypes.OptionButtons, Error = "Option selection is required." });
                        }

                        break;

                    case DataTypes.DropDownList:

                        if (IsRequired)
                        {
                            SelectedChoice.ValidationRules.Add(new RequiredValidationRule<PhraseItemViewModel> { DataType = DataTypes.DropDownList, Error = "Item selection is required." });
                        }

                        break;

                    case DataTypes.Signature:

                        if (IsRequired)
                        {
                            Signature.ValidationRules.Add(new RequiredValidationRule<byte[]> { DataType = DataTypes.Signature, Error = "Signature is required." });
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Creates the eight Validatable wrappers, registers each in the inherited Validatables
        /// collection, creates AnswerPhotos with its change handler and finally builds the
        /// commands. The command lambdas read these wrappers, so they are created first.
        /// </summary>
        private void Initialize()
        {
            IsSignatureEnabled = false;

            TextValue = new Validatable<string>();
            BooleanValue = new Validatable<bool>();
            NumberValue = new Validatable<decimal?>();
            DateValue = new Validatable<DateTime?>();
            TimeValue = new Validatable<TimeSpan?>();
            Signature = new Validatable<byte[]>();
            SelectedChoice = new Validatable<PhraseItemViewModel>();
            // Only this wrapper gets an initial value, because UpdateAnswerChoices and GetData use
            // AnswerChoices.Value without a null check.
            AnswerChoices = new Validatable<ObservableRangeCollection<PhraseItemViewModel>>() { Value = new ObservableRangeCollection<PhraseItemViewModel>() };

            Validatables.Add(TextValue);
            Validatables.Add(BooleanValue);
            Validatables.Add(NumberValue);
            Validatables.Add(DateValue);
            Validatables.Add(TimeValue);
            Validatables.Add(Signature);
            Validatables.Add(SelectedChoice);
            Validatables.Add(AnswerChoices);

            AnswerPhotos = new ObservableRangeCollection<ChecklistAnswerPhotoViewModel>();

            AnswerPhotos.CollectionChanged += AnswerPhotosChanged;

            // Register the commands
            RegisterCommands();
        }

        /// <summary>
        /// Keeps the photo count and flag in step with the collection on every add or replace.
        /// Example: after a third upload, PhotosCount becomes 3 and HasPhotos true.
        /// </summary>
        private void AnswerPhotosChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var count = AnswerPhotos.Count;

            PhotosCount = count;
            HasPhotos = count > 0;
        }

        /// <summary>
        /// Puts the model's answer into the wrapper for its data type and then attaches
        /// OnAnswerValueChanged, so the initial assignment itself does not fire it on a first load;
        /// on later loads the Updating flag covers handlers already attached.
        /// </summary>
        private void SetValue(ChecklistAnswerModel model)
        {
            int dataType = model.ChecklistAnswerTypeId.Value;
            switch (dataType.ToEnumValue<DataTypes>())
            {
                case DataTypes.Text:
                case DataTypes.TextMultiLine:

                    TextValue.Value = model.Answer;
                    TextValue.OnValueChanged = OnAnswerValueChanged;
                    break;

                // UniqueId gets no change handler, so it never drives the visibility of other
                // answers.
                case DataTypes.UniqueId:

                    TextValue.Value = model.Answer;
                    break;

                case DataTypes.Number:
                    decimal number;
                    // A missing or unparseable answer leaves NumberValue as it was instead of
                    // clearing it.
                    if (decimal.TryParse(model.Answer, out number))
                    {
                        NumberValue.Value = number;
                    }
                    NumberValue.OnValueChanged = OnAnswerValueChanged;
                    break;

                case DataTypes.Date:

                    DateValue.Value = model.Answer.ToDateTime();
                    DateValue.OnValueChanged = OnAnswerValueChanged;

                    break;

                case DataTypes.Time:

                    TimeValue.Value = model.Answer.ToTimeSpan();
                    TimeValue.OnValueChanged = OnAnswerValueChanged;

                    break;

                case DataTypes.Tickbox:

                    BooleanValue.Value = model.Answer.ToBooleanValue();
                    BooleanValue.OnValueChanged = OnAnswerValueChanged;

                    break;

                // Choice-based answers take their values from the Selected flags loaded with
                // AnswerChoices; only the change handler is attached here.
                case DataTypes.MultiSelectTickBoxes:
                case DataTypes.OptionButtons:

                    AnswerChoices.OnValueChanged = OnAnswerValueChanged;

                    break;

                case DataTypes.DropDownList:

                    // Matches on Id; when no choice has the stored multi-choice answer id, the
                    // selection is null.
                    SelectedChoice.Value = AnswerChoices.Value.FirstOrDefault(c => c.Id == model.ChecklistMultiChoiceAnswerId);
                    SelectedChoice.OnValueChanged = OnAnswerValueChanged;

                    break;

                case DataTypes.Signature:

                    SignatoryName = model.Answer;
                    Signature.Value = model.AnswerBinary;

                    if (!string.IsNullOrEmpty(model.SignaturePoints))
                    {
                        SignaturePoints = JsonConvert.DeserializeObject<IEnumerable<Point>>(model.SignaturePoints);
                    }

                    Signature.OnValueChanged = OnAnswerValueChanged;

                    break;
            }
        }

        /// <summary>
        /// Resets the value for Date and Time answers only; the command bound to it does nothing
        /// for any other type.
        /// </summary>
        private void ClearValue()
        {
            int dataType = ChecklistAnswerTypeId.Value;
            switch (dataType.ToEnumValue<DataTypes>())
            {
                case DataTypes.Date:

                    DateValue.Value = null;

                    break;

                case DataTypes.Time:

                    TimeValue.Value = null;

                    break;
            }
        }

        /// <summary>
        /// Propagates a changed value to dependents while no model is being loaded: sibling answers
        /// controlled by this question re-run SetVisibility, then every other section in the entry
        /// controlled by it re-runs its own visibility.
        /// </summary>
        private void OnAnswerValueChanged()
        {
            if (!Updating)
            {
                // Now we need to see if any other answers have a visible question based on the current answer
                var answers = section.Answers.Where(a => a.VisibleQuestionId == ChecklistQuestionId).ToList();

                // Now refresh hte visibility for those answers
                foreach (var answer in answers)
                {
                    answer.SetVisibility();
                }

                // The parent section is excluded from the refresh even if it names this question
                // as its controller.
                var sections = section.checklistEntryViewModel.CheckListSections.Where(c => c.VisibleQuestionId == ChecklistQuestionId && c != section).ToList();

                foreach (var viewModel in sections)
                {
                    viewModel.SetVisibility();
                }
            }
        }

        /// <summary>
        /// Takes a small photo with Plugin.Media and uploads it. A network connection is required
        /// because the upload happens immediately. If the camera is missing or unsupported, it
        /// returns without a message; any exception is shown as the message text.
        /// </summary>
        private async Task StartCamera()
        {
            try
            {
                // Clears any earlier error so the user sees only this attempt's outcome.
                ClearMessage();

                if (CrossConnectivity.Current.IsConnected)
                {
                    await CrossMedia.Current.Initialize();

                    if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
                    {
                        var takePhotoOption = new StoreCameraMediaOptions
                        {
                            PhotoSize = PhotoSize.Small
                        };

                        // A cancelled capture returns null and is reported as a failure message.
                        var photo = await CrossMedia.Current.TakePhotoAsync(takePhotoOption);
                        using (photo)
                        {
                            if (photo != null)
                            {
                                // The rotated stream is handed to UploadChecklistPhoto, which
                                // disposes it once the upload callback runs.
                                UploadChecklistPhoto(photo.GetStreamWithImageRotatedForExternalStorage());
                            }
                            else
                            {
                                SetMessage("Failed to capture photo.", true);
                            }
                        }
                    }
                }
                else
                {
                    SetMessage("Network connection required to store photo.", true);
                }
            }
            catch (Exception e)
            {
                SetMessage(e.Message, true);
            }
        }

        /// <summary>
        /// Same flow as StartCamera but picks an existing photo from the device gallery at small
        /// size; unsupported picking returns silently.
        /// </summary>
        private async Task PickPicture()
        {
            try
            {
                ClearMessage();

                if (CrossConnectivity.Current.IsConnected)
                {
                    await CrossMedia.Current.Initialize();

                    if (CrossMedia.Current.IsPickPhotoSupported)
                    {
                        var pickPhotoOptions = new PickMediaOptions
                        {
                            PhotoSize = PhotoSize.Small
                        };

                        var photo = await CrossMedia.Current.PickPhotoAsync(pickPhotoOptions);

                        using (photo)
                        {
                            if (photo != null)
                            {
                                UploadChecklistPhoto(photo.GetStreamWithImageRotatedForExternalStorage());
                            }
                            else
                            {
                                SetMessage("Failed to capture photo.", true);
                            }
                        }
                    }
                }
                else
                {
                    SetMessage("Network connection required to store photo.", true);
                }
            }
            catch (Exception e)
            {
                SetMessage(e.Message, true);
            }
        }

        /// <summary>
        /// Android path using Xamarin.Essentials MediaPicker. The captured file is passed through
        /// the platform IImageResizerService at its full path before it is opened, then read as a
        /// stream for upload.
        /// </summary>
        private async Task StartCameraXE()
        {
            try
            {
                ClearMessage();

                if (CrossConnectivity.Current.IsConnected)
                {
                    if (MediaPicker.IsCaptureSupported)
                    {
                        var photo = await MediaPicker.CapturePhotoAsync();

                        if (photo != null)
                        {
                            // Fix the orientation of the photo
                            await DependencyService.Get<IImageResizerService>().FixOrientationAndResizeAsync(photo.FullPath, new StoreCameraMediaOptions { PhotoSize = PhotoSize.Small });

                            var stream = await photo.OpenReadAsync();

                            UploadChecklistPhoto(stream);
                        }
                        else
                        {
                            SetMessage("Failed to capture photo.", true);
                        }
                    }
                }
                else
                {
                    SetMessage("Network connection required to store photo.", true);
                }
            }
            catch (Exception e)
            {
                SetMessage(e.Message, true);
            }
        }

        /// <summary>
        /// Gallery variant of StartCameraXE: support is checked through Plugin.Media while the pick
        /// itself uses MediaPicker, then the file is processed by the resizer service and uploaded.
        /// </summary>
        private async Task PickPictureXE()
        {
            try
            {
                ClearMessage();

                if (CrossConnectivity.Current.IsConnected)
                {
                    if (CrossMedia.Current.IsPickPhotoSupported)
                    {
                        var photo = await MediaPicker.PickPhotoAsync();

                        if (photo != null)
                        {
                            // Fix the orientation of the photo
                            await DependencyService.Get<IImageResizerService>().FixOrientationAndResizeAsync(photo.FullPath, new PickMediaOptions { PhotoSize = PhotoSize.Small });

                            var stream = await photo.OpenReadAsync();

                            UploadChecklistPhoto(stream);
                        }
                        else
                        {
                            SetMessage("Failed to capture photo.", true);
                        }
                    }
                }
                else
                {
                    SetMessage("Network connection required to store photo.", true);
                }
            }
            catch (Exception e)
            {
                SetMessage(e.Message, true);
            }
        }

        /// <summary>
        /// Uploads one photo stream under a new GUID-based .jpg name with the section's ChecklistId
        /// as a parameter. The section is busy until the callback runs; there the stream is
        /// disposed and busy is cleared on every outcome that reaches the end.
        /// </summary>
        private void UploadChecklistPhoto(Stream stream)
        {
            section.SetBusy(true);

            var request = new FileUploadRequest
            {
                FileUploadItems = new List<FileUploadItem>
                {
                    new FileUploadItem
                    {
                        FileName = $"{Guid.NewGuid()}.jpg",
                        FileStream = stream
                    }
                },
                Parameters = new Dictionary<string, string> { { "ChecklistId", section.ChecklistId.ToString() } }
            };

            // The callback reports a transport error string first, then a failed result's
            // exception message, then an upload-level error; only a successful, uploaded file
            // becomes a photo.
            applicationContext.checklistController.UploadChecklistPhoto(request, (result, error) =>
            {
                if (!string.IsNullOrEmpty(error))
                {
                    SetMessage(error, true);
                }
                else if (!result.IsSuccess)
                {
                    SetMessage(result.ScriptException.Message, true);
                }
                else
                {
                    var uploadedFile = result.Model;

                    if (uploadedFile.Uploaded)
                    {
                        var viewModel = new ChecklistAnswerPhotoViewModel();

                        // The new photo records the server's file name, URL and size, stamped with
                        // the current local time in the default date-time format.
                        viewModel.Update(new ChecklistAnswerPhotoModel
                        {
                            ChecklistId = section.ChecklistId,
                            ChecklistSectionId = ChecklistSectionId,
                            ChecklistAnswerId = ChecklistAnswerId,
                            FileName = uploadedFile.FileName,
                            AzureStorageLink = uploadedFile.FileUrl,
                            FileSize = Convert.ToInt32(uploadedFile.FileSize),
                            DateTimeUploaded = DateTime.Now.ToDateString(Constants.DefaultDateTimeFormat)
                        });

                        // Adding here raises CollectionChanged, so AnswerPhotosChanged updates
                        // PhotosCount and HasPhotos.
                        AnswerPhotos.Add(viewModel);
                    }
                    else
                    {
                        SetMessage(uploadedFile.UploadError, true);
                    }
                }

                stream.Dispose();

                section.SetBusy(false);
            });
        }

        /// <summary>
        /// Reads the media plugin choice from app settings, defaulting to an empty string; only the
        /// Essentials constant on Android selects the MediaPicker paths.
        /// </summary>
        private string GetXamarinMediaPlugin()
        {
            return CrossSettings.Current.GetValueOrDefault(Constants.XamarinMediaPluginKey, string.Empty);
        }

        /// <summary>
        /// Obtains a local path for the question's document and passes it to callback. The callback
        /// receives an empty string on any failure, with the reason already set as the message, so
        /// callers must test for empty.
        /// </summary>
        private void DownloadChecklistQuestionDocument(Action<string> callback)
        {
            section.SetBusy(true);

            // The document is cached by file name in the cache directory. Two documents with the
            // same name would share one cached file, so it is reused only while offline.
            var filePath = Path.Combine(FileSystem.CacheDirectory, DocumentFileName);

            // Offline with a cached copy, the cached file is returned without a request; when
            // online, the document is always downloaded again and overwrites the cache.
            if (File.Exists(filePath) && !CrossConnectivity.Current.IsConnected)
            {
                section.SetBusy(false);

                callback.Invoke(filePath);

                return;
            }

            var downloadedFilePath = string.Empty;

            // The request identifies the document by the question's linked record and the file
            // name.
            var request = new DownloadDocumentRequest { DocumentRecord = ChecklistQuestion, DocumentName = DocumentFileName };

            applicationContext.checklistController.DownloadChecklistQuestionDocument(request, (result, error) =>
            {
                if (!string.IsNullOrEmpty(error))
                {
                    SetMessage(error, true);
                }
                else if (!result.IsSuccess)
                {
                    SetMessage(result.ScriptException.Message, true);
                }
                else
                {
                    if (result.Model != null)
                    {
                        try
                        {
                            // Write failures are caught here so busy is still cleared and the
                            // callback still runs, then with an empty path.
                            File.WriteAllBytes(filePath, result.Model);

                            downloadedFilePath = filePath;
                        }
                        catch (Exception e)
                        {
                            SetMessage("Failed to save file. " + e.Message, true);
                        }
                    }
                    else
                    {
                        SetMessage("Invalid document. Document does not exist.", true);
                    }
                }

                section.SetBusy(false);

                callback.Invoke(downloadedFilePath);
            });
        }

        /// <summary>
        /// Builds the commands bound by the view. Both photo commands choose the Essentials path
        /// only on Android when the stored setting names it, and use Plugin.Media otherwise.
        /// </summary>
        private void RegisterCommands()
        {
            StartCameraCommand = new Command(async () =>
            {
                var mediaPluginType = GetXamarinMediaPlugin();

                if (DeviceInfo.Platform == DevicePlatform.Android && mediaPluginType == Constants.XamarinEssentialsMediaPlugin)
                {
                    await StartCameraXE();
                }
                else
                {
                    await StartCamera();
                }
            });

            PickPictureCommand = new Command(async () =>
            {
                var mediaPluginType = GetXamarinMediaPlugin();

                if (DeviceInfo.Platform == DevicePlatform.Android && mediaPluginType == Constants.XamarinEssentialsMediaPlugin)
                {
                    await PickPictureXE();
                }
                else
                {
                    await PickPicture();
                }
            });

            // Called by the signature pad with the latest drawing; stores the bytes in the
            // validatable Signature and keeps the strokes for GetData.
            SignatureChangedCommand = new Command<SignatureData>(data =>
            {
                Signature.Value = data.SignatureBytes;
                SignaturePoints = data.SignaturePoints;
            });

            // Toggles whether the signature pad accepts drawing; Initialize starts it disabled.
            EditSignatureCommand = new Command(() => IsSignatureEnabled = !IsSignatureEnabled);

            ClearAnswerValueCommand = new Command(ClearValue);

            // Downloads or reuses the cached document, then opens it with OpenDocument; nothing
            // happens when there is no document name or the download yielded no path.
            LoadChecklistQuestionDocumentCommand = new Command(() =>
            {
                ClearMessage();

                if (!string.IsNullOrEmpty(DocumentFileName))
                {
                    DownloadChecklistQuestionDocument(async filePath =>
                    {
                        if (!string.IsNullOrEmpty(filePath))
                        {
                            await OpenDocument(filePath);
                        }
                    });
                }
            });

            // Same download flow as LoadChecklistQuestionDocumentCommand, but the file is opened
            // with OpenDocumentInApp instead.
            OpenChecklistQuestionDocumentCommand = new Command(() =>
            {
                ClearMessage();

                if (!string.IsNullOrEmpty(DocumentFileName))
                {
                    DownloadChecklistQuestionDocument(async filePath =>
                    {
                        if (!string.IsNullOrEmpty(filePath))
                        {
                            await OpenDocumentInApp(filePath);
                        }
                    });
                }
            });
        }
    }
}
