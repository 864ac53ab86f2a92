/*
 * Drives a checklist entry screen. When the view loads, it fetches a checklist from the server by
 * ChecklistId, wraps each section model in a ChecklistSectionViewModel, selects one section and
 * shows that section's answers in CurrentAnswers. Commands add another instance of a repeatable
 * section, delete a section, save, save and close, or validate, save and then submit with the
 * device location. Server calls go through applicationContext.checklistController and report
 * through callbacks. The Busy flag blocks overlapping work, and MessagingCenter messages tell the
 * view what happened. ChecklistId and SupervisorTeamLeaderEdit must be set before OnLoad, because
 * loading and the permission flags read them.
 */
using MvvmHelpers;
using Newtonsoft.Json;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RennoNia.Models;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;
using RennoNia.Models.Enums;
using RennoNia.Models.Extensions;
using DorraNor.ApplicationModule;
using DorraNor.Extensions;
using DorraNor.Models;
using Xamarin.Forms;

namespace DorraNor.ViewModels.Checklist
{
    public class ChecklistEntryViewModel : ViewModelBase
    {
        /// <summary>
        /// Sent in the load request and then overwritten with the value from the loaded model, so
        /// it must be set before OnLoad runs.
        /// </summary>
        public int ChecklistId { get; set; }
        /// <summary>
        /// Grants submit rights on any checklist, and delete rights on repeated sections whose
        /// EditableByTC is false.
        /// </summary>
        public bool SupervisorTeamLeaderEdit { get; set; }

        /// <summary>
        /// Filled in Initialize from stored settings and left null when nothing is stored. It is
        /// compared with creator IDs to decide submit, add and delete rights. Two null nullable
        /// ints compare equal in C#, so a null here matches a null creator ID.
        /// </summary>
        public int? CurrentEmployeeId { get; set; }
        public int? ShiftId { get; set; }

        /// <summary>
        /// Created once per view model in the constructor. Every server call goes through its
        /// checklistController, whose callbacks pass either an error string or a result carrying
        /// IsSuccess and Model.
        /// </summary>
        private readonly ApplicationContext applicationContext;

        private string _ChecklistTemplateTitle;
        public string ChecklistTemplateTitle
        {
            get { return _ChecklistTemplateTitle; }
            set
            {
                if (!string.Equals(_ChecklistTemplateTitle, value))
                {
                    _ChecklistTemplateTitle = value;
                    OnPropertyChanged();
                }
            }
        }

        private DateTime? _StartDateTime;
        public DateTime? StartDateTime
        {
            get { return _StartDateTime; }
            set
            {
                if (!Equals(_StartDateTime, value))
                {
                    _StartDateTime = value;
                    OnPropertyChanged();
                }
            }
        }

        public int ChecklistTemplateId { get; set; }

        public int? CreatedByEmployeeID { get; set; }

        private string _CreatedByEmployeeName;
        public string CreatedByEmployeeName
        {
            get { return _CreatedByEmployeeName; }
            set
            {
                if (!string.Equals(_CreatedByEmployeeName, value))
                {
                    _CreatedByEmployeeName = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Position of the selected section in CheckListSections, starting at 0. OnSectionSelected
        /// writes it, SetCurrentAnswers reads it, and a reload uses it to pick the section at the
        /// same position again. It raises no change notification.
        /// </summary>
        public int SelectedSectionIndex { get; set; }

        private string _SelectedSectionTitle;
        public string SelectedSectionTitle
        {
            get { return _SelectedSectionTitle; }
            set
            {
                if (!string.Equals(_SelectedSectionTitle, value))
                {
                    _SelectedSectionTitle = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool _CanEditSelectedSection;
        /// <summary>
        /// Copied from the selected section's CanEdit in OnSectionSelected.
        /// </summary>
        public bool CanEditSelectedSection
        {
            get { return _CanEditSelectedSection; }
            set
            {
                if (_CanEditSelectedSection != value)
                {
                    _CanEditSelectedSection = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool _AllowMultiple;
        /// <summary>
        /// Whether another instance of the selected section may be added. It is recomputed on every
        /// selection and can be narrowed per employee.
        /// </summary>
        public bool AllowMultiple
        {
            get { return _AllowMultiple; }
            set
            {
                if (_AllowMultiple != value)
                {
                    _AllowMultiple = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool _CanDeleteSection;
        /// <summary>
        /// Recomputed on every selection from the section's template rules, the instance count and
        /// who created the section.
        /// </summary>
        public bool CanDeleteSection
        {
            get { return _CanDeleteSection; }
            set
            {
                if (_CanDeleteSection != value)
                {
                    _CanDeleteSection = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool _ShowDrawingArea;
        public bool ShowDrawingArea
        {
            get { return _ShowDrawingArea; }
            set
            {
                if (_ShowDrawingArea != value)
                {
                    _ShowDrawingArea = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool _CanSubmitChecklist;
        /// <summary>
        /// Set in Update: true for supervisor edits or when the current employee created the
        /// checklist.
        /// </summary>
        public bool CanSubmitChecklist
        {
            get { return _CanSubmitChecklist; }
            set
            {
                if (_CanSubmitChecklist != value)
                {
                    _CanSubmitChecklist = value;
                    OnPropertyChanged();
                }
            }
        }

        private ObservableRangeCollection<PhraseItemModel> _SKColors;
        /// <summary>
        /// Filled once in Initialize with the Skia color list plus a "-Color (None)-" caption
        /// entry.
        /// </summary>
        public ObservableRangeCollection<PhraseItemModel> SKColors
        {
            get { return _SKColors; }
            set
            {
                if (!object.Equals(_SKColors, value))
                {
                    _SKColors = value;
                    OnPropertyChanged();
                }
            }
        }

        private PhraseItemModel _SelectedSKColor;
        public PhraseItemModel SelectedSKColor
        {
            get { return _SelectedSKColor; }
            set
            {
                if (!object.Equals(_SelectedSKColor, value))
                {
                    _SelectedSKColor = value;
                    OnPropertyChanged();
                }
            }
        }

        private ObservableRangeCollection<ChecklistSectionViewModel> _CheckListSections;
        public ObservableRangeCollection<ChecklistSectionViewModel> CheckListSections
        {
            get { return _CheckListSections; }
            set
            {
                if (!object.Equals(_CheckListSections, value))
                {
                    _CheckListSections = value;
                    OnPropertyChanged();
                }
            }
        }

        private ObservableRangeCollection<ChecklistAnswerViewModel> _CurrentAnswers;
        /// <summary>
        /// Always the same collection instance, refilled with ReplaceRange, so bindings stay
        /// attached to it when the selection changes.
        /// </summary>
        public ObservableRangeCollection<ChecklistAnswerViewModel> CurrentAnswers
        {
            get { return _CurrentAnswers; }
            set
            {
                if (!object.Equals(_CurrentAnswers, value))
                {
                    _CurrentAnswers = value;
                    OnPropertyChanged();
                }
            }
        }

        private System.Windows.Input.ICommand _SectionSelectedCommand;
        public System.Windows.Input.ICommand SectionSelectedCommand
        {
            get { return _SectionSelectedCommand; }
            set
            {
                if (!object.Equals(_SectionSelectedCommand, value))
                {
                    _SectionSelectedCommand = value;
                    OnPropertyChanged();
                }
            }
        }

        private System.Windows.Input.ICommand _AddNewSectionCommand;
        public System.Windows.Input.ICommand AddNewSectionCommand
        {
            get { return _AddNewSectionCommand; }
            set
            {
                if (!object.Equals(_AddNewSectionCommand, value))
                {
                    _AddNewSectionCommand = value;
                    OnPropertyChanged();
                }
            }
        }

        private System.Windows.Input.ICommand _DeleteSectionConfirmationCommand;
        public System.Windows.Input.ICommand DeleteSectionConfirmationCommand
        {
            get { return _DeleteSectionConfirmationCommand; }
            set
            {
                if (!object.Equals(_DeleteSectionConfirmationCommand, value))
                {
                    _DeleteSectionConfirmationCommand = value;
                    OnPropertyChanged();
                }
            }
        }

        private System.Windows.Input.ICommand _SaveChecklistCommand;
        public System.Windows.Input.ICommand SaveChecklistCommand
        {
            get { return _SaveChecklistCommand; }
            set
            {
                if (!object.Equals(_SaveChecklistCommand, value))
                {
                    _SaveChecklistCommand = value;
                    OnPropertyChanged();
                }
            }
        }

        private System.Windows.Input.ICommand _SaveAndCloseChecklistCommand;
        public System.Windows.Input.ICommand SaveAndCloseChecklistCommand
        {
            get { return _SaveAndCloseChecklistCommand; }
            set
            {
                if (!object.Equals(_SaveAndCloseChecklistCommand, value))
                {
                    _SaveAndCloseChecklistCommand = value;
                    OnPropertyChanged();
                }
            }
        }

        private System.Windows.Input.ICommand _SubmitChecklistCommand;
        public System.Windows.Input.ICommand SubmitChecklistCommand
        {
            get { return _SubmitChecklistCommand; }
            set
            {
                if (!object.Equals(_SubmitChecklistCommand, value))
                {
                    _SubmitChecklistCommand = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Initialize runs here, so the collections, the employee ID and the commands exist before
        /// any binding or OnLoad touches them.
        /// </summary>
        public ChecklistEntryViewModel()
        {
            applicationContext = new ApplicationContext();
            Initialize();
        }

        /// <summary>
        /// Each load refetches the whole checklist, which replaces all section view models.
        /// </summary>
        public override void OnLoad()
        {
            base.OnLoad();
            LoadChecklist();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }

        /// <summary>
        /// Collects every section's result instead of stopping at the first failure, so Validate is
        /// called on all sections. The checklist is valid only when no section returned false, so
        /// an empty section list counts as valid.
        /// </summary>
        public override bool Validate()
        {
            ClearMessage();

            var results = new List<bool>();

            foreach (var section in CheckListSections)
            {
                results.Add(section.Validate());
            }

            var valid = !results.Any(r => !r);

            if (!valid)
            {
                SetMessage("Validation failed. Correct invalid data entry before saving checklist.", true);
            }

            return valid;
        }

        /// <summary>
        /// Removes the selected section. A section never saved has no ChecklistSectionId and is
        /// dropped locally. A saved section is deleted on the server first and removed locally only
        /// when that call succeeds. The call is ignored while Busy, and nothing happens when no
        /// section is selected.
        /// </summary>
        public void DeleteSection()
        {
            ClearMessage();

            if (Busy)
            {
                return;
            }

            var selectedSection = CheckListSections.FirstOrDefault(s => s.Selected);

            if (selectedSection != null)
            {
                Busy = true;

                // Captured before removal so that OnSectionDeleted can still find the remaining
                // instances of the same template section.
                var checklistTemplateSectionId = selectedSection.ChecklistTemplateSectionId;

                // An unsaved section needs no server call, so Busy is cleared straight away.
                if (!selectedSection.ChecklistSectionId.HasValue)
                {
                    CheckListSections.Remove(selectedSection);

                    OnSectionDeleted(checklistTemplateSectionId);

                    Busy = false;
                    return;
                }

                var request = new DeleteChecklistSectionRequest { ChecklistSectionId = selectedSection.ChecklistSectionId.Value };

                applicationContext.checklistController.DeleteChecklistSection(request, (result, error) =>
                {
                    // Busy is cleared before the error checks, so a failed delete leaves the
                    // screen usable and the section still in the list.
                    Busy = false;

                    if (!string.IsNullOrEmpty(error))
                    {
                        SetMessage(error, true);
                        return;
                    }

                    if (!result.IsSuccess)
                    {
                        SetMessage(result.ScriptException.Message, true);
                        return;
                    }

                    CheckListSections.Remove(selectedSection);

                    OnSectionDeleted(checklistTemplateSectionId);
                });
            }
        }

        /// <summary>
        /// Lets code outside this class, such as the view during drawing work, toggle Busy.
        /// </summary>
        public void SetBusy(bool busy)
        {
            Busy = busy;
        }

        /// <summary>
        /// The callback is called exactly once in each path. It receives the image bytes on
        /// success, or null after a transport error, a server failure or no network, and each null
        /// case also sets an error message.
        /// </summary>
        public void GetDrawingImage(DrawingImageRequest request, Action<byte[]> callback)
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                applicationContext.checklistController.GetChecklistDrawingImage(request, (result, error) =>
                {
                    byte[] imageBytes = null;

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
                        imageBytes = result.Model;
                    }

                    callback(imageBytes);

                });
            }
            else
            {
                SetMessage(Constants.NoNetworkMessage, true);
                callback(null);
            }

        }

        /// <summary>
        /// Wraps a single stream in an upload request and sets Busy until the callback has run. The
        /// callback gets null after a transport or server error. Otherwise it gets the result
        /// model, which is still passed on when Uploaded is false.
        /// </summary>
        public void UploadDrawingImage(string fileName, System.IO.Stream stream, Action<FileUploadResult> callback)
        {
            Busy = true;

            var request = new FileUploadRequest
            {
                FileUploadItems = new List<FileUploadItem>
                {
                    new FileUploadItem { FileName = fileName, FileStream = stream }
                }
            };

            applicationContext.checklistController.UploadChecklistAnswerDrawingImage(request, (result, error) =>
            {
                FileUploadResult fileUploadResult = null;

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
                    fileUploadResult = result.Model;

                    // A completed call can still report a failed upload, so UploadError is shown
                    // while the result is returned to the caller.
                    if (!fileUploadResult.Uploaded)
                    {
                        SetMessage(fileUploadResult.UploadError, true);
                    }
                }

                callback(fileUploadResult);

                Busy = false;
            });
        }

        /// <summary>
        /// Renumbers the remaining instances of the deleted section's template and reselects a
        /// section. When two or more instances remain, they get 1..n in their current MultiNumber
        /// order. A lone remaining instance has its number cleared. For example, instances 1, 2, 3
        /// with 2 deleted become 1 and 2; deleting one of two leaves the other with null.
        /// </summary>
        private void OnSectionDeleted(int checklistTemplateSectionId)
        {
            var multiSections = CheckListSections.Where(cs => cs.ChecklistTemplateSectionId == checklistTemplateSectionId)
                                   .OrderBy(s => s.MultiNumber).ToList();

            short multiNumber = 1;
            var multiCount = multiSections.Count;

            foreach (var multiSection in multiSections)
            {
                if (multiCount > 1)
                {
                    multiSection.MultiNumber = multiNumber;
                    multiNumber++;
                }
                else
                {
                    multiSection.MultiNumber = null;
                }
            }

            // Section numbers and visibility are refreshed before choosing a section, because the
            // choice depends on IsVisible.
            ResetSections();

            var count = CheckListSections.Count;

            // Clamps the index after removal. Deleting the last of 5 sections at index 4 leaves 4
            // sections, so the index becomes 3. An empty list gives -1, and then nothing is
            // selected.
            if (SelectedSectionIndex >= count)
            {
                SelectedSectionIndex = count - 1;
            }

            if (SelectedSectionIndex >= 0)
            {
                ChecklistSectionViewModel sectionToSelect = null;

                // Walks backward from the old position to the nearest visible section, so the
                // selection stays near where the deleted section was.
                for (int i = SelectedSectionIndex; i >= 0; --i)
                {
                    var section = CheckListSections[i];

                    if (section.IsVisible)
                    {
                        sectionToSelect = section;
                        break;
                    }
                }

                // No visible section at or before the index, so the first visible one further on
                // is used.
                if (sectionToSelect == null)
                {
                    sectionToSelect = CheckListSections.FirstOrDefault(s => s.IsVisible);
                }

                if (sectionToSelect != null)
                {
                    OnSectionSelected(sectionToSelect);
                }
            }
        }

        /// <summary>
        /// Ignored while Busy. Offline, it shows a message and leaves Loaded unchanged. After a
        /// server reply, Loaded is set even on failure, so the view can leave its loading state.
        /// </summary>
        private void LoadChecklist()
        {
            ClearMessage();

            if (Busy)
            {
                return;
            }

            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                Busy = true;

                var request = new ChecklistEntryRequest();
                request.ChecklistId = ChecklistId;

                applicationContext.checklistController.GetChecklist(request, (result, error) =>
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
                        Update(result.Model);
                    }

                    Loaded = true;
                    Busy = false;
                });
            }
            else
            {
                SetMessage("Network connection required.", true);
            }
        }

        /// <summary>
        /// Does nothing when the section is already selected, which also prevents reselecting the
        /// current one. Otherwise it clears the previous selection flag, records the index and
        /// title, recomputes the add, edit and delete flags and refreshes CurrentAnswers, with Busy
        /// set during the work.
        /// </summary>
        private void OnSectionSelected(ChecklistSectionViewModel section)
        {
            if (!section.Selected)
            {
                Busy = true;

                var selectedSection = CheckListSections.FirstOrDefault(s => s.Selected);

                if (selectedSection != null)
                {
                    selectedSection.Selected = false;
                }

                section.Selected = true;

                SelectedSectionIndex = CheckListSections.IndexOf(section);

                SelectedSectionTitle = section.SectionTitle;

                CanEditSelectedSection = section.CanEdit;

                var allowMultiple = section.AllowMultiple;

                // Narrows the template rule per employee. For example, a repeatable section that
                // is editable by TC but not multiple per TC can be added only if no instance of
                // that template was created by the current employee.
                if (allowMultiple && section.EditableByTC && !section.AllowMultiplePerTC)
                {
                    allowMultiple = !CheckListSections.Any(s => s.ChecklistTemplateSectionId == section.ChecklistTemplateSectionId
                                                                && s.CreatedByEmployeeID == CurrentEmployeeId);
                }

                AllowMultiple = allowMultiple;

                var createdByEmployee = section.CreatedByEmployeeID == CurrentEmployeeId;
                var isNew = section.ChecklistSectionId == null;

                // Uses the template's AllowMultiple, not the narrowed value above. Deleting needs
                // more than one instance of the template, plus one of these: the section is
                // unsaved, the current employee created it, or a supervisor is editing a section
                // not editable by TC.
                CanDeleteSection = section.AllowMultiple
                                    && CheckListSections.Count(s => s.ChecklistTemplateSectionId == section.ChecklistTemplateSectionId) > 1
                                    && (isNew || createdByEmployee || (SupervisorTeamLeaderEdit && !section.EditableByTC));

                // Must run after SelectedSectionIndex is updated, because SetCurrentAnswers reads
                // the section at that index.
                SetCurrentAnswers();

                Busy = false;

                // Sent only after the selection is complete, so listeners see the new title and
                // answers.
                MessagingCenter.Send(this, MessageTypes.ChecklistSectionSelected.ToString());
            }
        }

        /// <summary>
        /// Adds another instance of the selected section's template directly after the last
        /// existing instance in list order. If that instance has no MultiNumber, it becomes 1 and
        /// the new one gets 2. Instances numbered 1 and 2 produce a new 3. Nothing happens when no
        /// section is selected.
        /// </summary>
        private void AddNewSection()
        {
            var selectedSection = CheckListSections.FirstOrDefault(s => s.Selected);

            if (selectedSection != null)
            {
                var templateSectionId = selectedSection.ChecklistTemplateSectionId;

                var lastSection = CheckListSections.LastOrDefault(s => s.ChecklistTemplateSectionId == templateSectionId);

                if (lastSection != null)
                {
                    if (lastSection.MultiNumber == null)
                    {
                        lastSection.MultiNumber = 1;
                    }

                    var model = lastSection.GetNewChecklistSectionModel(StartDateTime);
                    model.MultiNumber = Convert.ToInt16(lastSection.MultiNumber.Value + 1);

                    var newSection = new ChecklistSectionViewModel(this);
                    newSection.Update(model);

                    var index = CheckListSections.IndexOf(lastSection);

                    // Insert at Count is not used; the last position is appended and any other
                    // position is inserted after the last instance.
                    if (CheckListSections.Count == index + 1)
                    {
                        CheckListSections.Add(newSection);
                    }
                    else
                    {
                        CheckListSections.Insert(index + 1, newSection);
                    }

                    // Renumbering runs before selecting the new section, so its SectionNumber and
                    // visibility are current when it is selected.
                    ResetSections();

                    OnSectionSelected(newSection);
                }
            }
        }

        /// <summary>
        /// Copies the server model into the view model and rebuilds every section. StartDateTime is
        /// parsed with the shared default date format.
        /// </summary>
        private void Update(ChecklistEntryModel model)
        {
            ChecklistId = model.ChecklistId;
            ShiftId = model.ShiftId;
            ChecklistTemplateId = model.ChecklistTemplateId;
            ChecklistTemplateTitle = model.ChecklistTemplateTitle;
            StartDateTime = model.StartDateTime.ToDateTime(Constants.DefaultDateTimeFormat);
            CreatedByEmployeeID = model.CreatedByEmployeeID;
            CreatedByEmployeeName = model.CreatedByEmployeeName;
            CanSubmitChecklist = SupervisorTeamLeaderEdit || model.CreatedByEmployeeID == CurrentEmployeeId;

            UpdateChecklistSections(model.CheckListSections);
        }

        /// <summary>
        /// Builds new section view models from the models, or an empty list when models is null,
        /// and swaps them in with one ReplaceRange. It then reselects the section at the previous
        /// index if it is visible, and otherwise the first visible section.
        /// </summary>
        private void UpdateChecklistSections(List<ChecklistSectionModel> models)
        {
            var sections = new List<ChecklistSectionViewModel>();
            ChecklistSectionViewModel sectionToSelect = null;

            if (models != null)
            {
                int index = 0;

                foreach (var model in models)
                {
                    var section = new ChecklistSectionViewModel(this);
                    section.Update(model);

                    if (index == SelectedSectionIndex)
                    {
                        sectionToSelect = section;
                    }

                    sections.Add(section);

                    index++;
                }
            }

            CheckListSections.ReplaceRange(sections);

            // Visibility is set only after ReplaceRange, so every section is already in
            // CheckListSections when SetVisibility runs.
            foreach (var section in sections)
            {
                if (section.VisibleQuestionId.HasValue)
                {
                    section.SetVisibility();
                }
            }
            
            if (sectionToSelect != null && sectionToSelect.IsVisible)
            {
                OnSectionSelected(sectionToSelect);
                return;
            }

            // When no section is visible, nothing is selected and CurrentAnswers keeps its
            // previous content.
            sectionToSelect = sections.FirstOrDefault(s => s.IsVisible);

            if (sectionToSelect != null)
            {
                OnSectionSelected(sectionToSelect);
            }
        }

        /// <summary>
        /// SelectedSectionIndex must be a valid index into CheckListSections; the indexer throws
        /// otherwise.
        /// </summary>
        private void SetCurrentAnswers()
        {
            var selectedSection = CheckListSections[SelectedSectionIndex];
            CurrentAnswers.ReplaceRange(selectedSection.Answers);
        }

        /// <summary>
        /// Only sections with CanEdit are sent, so read-only sections are left out of the save
        /// request.
        /// </summary>
        private SaveChecklistRequest GetData()
        {
            var request = new SaveChecklistRequest();
            request.ChecklistId = ChecklistId;
            request.CheckListSections = new List<ChecklistSectionModel>();

            foreach (var section in CheckListSections)
            {
                if (section.CanEdit)
                {
                    request.CheckListSections.Add(section.GetData());
                }
            }

            return request;
        }

        /// <summary>
        /// Runs validation only when submitting, so a plain save can store incomplete data. The
        /// callback is called exactly once: (false, null) when invalid, offline or on error, and
        /// (true, saved model) on success. Busy is left for the caller to manage.
        /// </summary>
        private void SaveChecklist(bool submit, Action<bool, ChecklistEntryModel> callback)
        {
            ClearMessage();

            var valid = true;

            if (submit)
            {
                valid = Validate();
            }

            if (valid)
            {
                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    var request = GetData();

                    applicationContext.checklistController.SaveCheckList(request, (result, error) =>
                    {
                        if (!string.IsNullOrEmpty(error))
                        {
                            SetMessage(error, true);
                            callback(false, null);
                            return;
                        }

                        if (!result.IsSuccess)
                        {
                            SetMessage(result.ScriptException.Message, true);
                            callback(false, null);
                            return;
                        }

                        callback(true, result.Model);
                    });
                }
                else
                {
                    SetMessage("Network connection required.", true);
                    callback(false, null);
                }
            }
            else
            {
                callback(false, null);
            }
        }

        /// <summary>
        /// Submits an already saved checklist, using the current local time as the finish time and
        /// attaching the location only when one is available. On any failure, Update(model) refills
        /// the screen from the saved model before the error is shown. On success, OnChecklistSaved
        /// is sent.
        /// </summary>
        private async Task SubmitChecklist(ChecklistEntryModel model)
        {
            ClearMessage();

            Busy = true;

            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                SubmitChecklistRequest request = new SubmitChecklistRequest();
                request.ChecklistId = model.ChecklistId;
                request.FinishDateTime = DateTime.Now.ToDateString(Constants.DefaultDateTimeFormat);

                // Awaited before the request is sent, so Busy stays set while the location is
                // looked up.
                var location = await GetCurrentLocation();

                if (location.LocationAvailable)
                {
                    request.Latitude = location.Latitude;
                    request.Longitude = location.Longitude;
                    request.Address = location.Address;
                }

                applicationContext.checklistController.SubmitCheckList(request, (result, error) =>
                {
                    Busy = false;

                    if (!string.IsNullOrEmpty(error))
                    {
                        Update(model);

                        SetMessage(error, true);
                        return;
                    }
                    if (!result.IsSuccess)
                    {
                        Update(model);

                        SetMessage(result.ScriptException.Message, true);
                        return;
                    }

                    MessagingCenter.Send(this, MessageTypes.OnChecklistSaved.ToString());
                });
            }
            else
            {
                Update(model);

                SetMessage("Network connection required.", true);
                Busy = false;
            }
        }

        /// <summary>
        /// Numbers the sections 1..n in list order and refreshes each one's visibility. It runs
        /// after any change that adds, removes or moves sections.
        /// </summary>
        private void ResetSections()
        {
            var sectionNumber = (short)1;

            foreach (var section in CheckListSections)
            {
                section.SectionNumber = sectionNumber;
                sectionNumber++;
                section.SetVisibility();
            }
        }

        /// <summary>
        /// Order matters: the collections are created first because the commands and the loaded
        /// data fill them. A stored employee ID that is not numeric makes Convert.ToInt32 throw
        /// here.
        /// </summary>
        private void Initialize()
        {
            CheckListSections = new ObservableRangeCollection<ChecklistSectionViewModel>();
            CurrentAnswers = new ObservableRangeCollection<ChecklistAnswerViewModel>();

            var skColors = SkiaSharpExtensions.GetSkiaColors().ToCaptionedList("-Color (None)-");
            SKColors = new ObservableRangeCollection<PhraseItemModel>(skColors);

            SelectedSectionIndex = 0;

            AllowMultiple = false;
            CanDeleteSection = false;

            // An empty default means no ID is stored, and CurrentEmployeeId then stays null.
            var currentEmployeeId = Plugin.Settings.CrossSettings.Current.GetValueOrDefault(Constants.EmployeeIDKey, string.Empty);

            if (!string.IsNullOrEmpty(currentEmployeeId))
            {
                CurrentEmployeeId = Convert.ToInt32(currentEmployeeId);
            }

            RegisterCommands();
        }

        private void RegisterCommands()
        {
            // Bound to a section's selection in the view; the tapped section arrives as the
            // command parameter.
            SectionSelectedCommand = new Command<ChecklistSectionViewModel>(section =>
            {
                OnSectionSelected(section);
            });

            AddNewSectionCommand = new Command(() =>
            {
                AddNewSection();
            });

            DeleteSectionConfirmationCommand = new Command(() =>
            {
                MessagingCenter.Send(this, MessageTypes.DeleteChecklistSectionConfirmation.ToString());
            });

            // Saves without validation and stays on the screen, rebuilding it from the returned
            // model so new section IDs are picked up. Busy is cleared in every outcome.
            SaveChecklistCommand = new Command(() =>
            {
                Busy = true;

                SaveChecklist(false, (saved, model) =>
                {
                    if (saved && model != null)
                    {
                        Update(model);
                    }

                    Busy = false;
                });

            }, () => { return !Busy; });

            // Saves without validation and sends OnChecklistSaved only on success, so the view can
            // close. On failure, the screen stays with its current data.
            SaveAndCloseChecklistCommand = new Command(() =>
            {
                Busy = true;

                SaveChecklist(false, (saved, model) =>
                {
                    Busy = false;

                    if (saved)
                    {
                        MessagingCenter.Send(this, MessageTypes.OnChecklistSaved.ToString());
                    }
                });

            }, () => { return !Busy; });

            // Validates and saves first, then submits only after a successful save. Busy is
            // cleared before SubmitChecklist, which sets it again for its own work.
            SubmitChecklistCommand = new Command(() =>
            {
                Busy = true;

                SaveChecklist(true, async (saved, model) =>
                {
                    Busy = false;

                    if (saved)
                    {
                        await SubmitChecklist(model);
                    }
                });

            }, () => { return !Busy; });
        }
    }
}
