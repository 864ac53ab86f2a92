/*
 * Backs a screen that lists an employee's checklists, lets the user start a new one from a
 * template for a depot, delete unsubmitted ones and open their reports. Data comes from
 * applicationContext.checklistController through callbacks: OnLoad fetches depots, templates and
 * existing checklists in one request, choosing a depot fetches its templates, and reload fetches
 * only the checklist list. Each network method clears the message, returns early while Busy is
 * set, needs a connection, sets Busy, and clears it in the callback, so only one of them runs at a
 * time. Failures are shown through SetMessage rather than thrown. A created checklist is announced
 * through MessagingCenter, not added to ChecklistItems here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using MvvmHelpers;
using Plugin.Connectivity;
using RennoNia.Models;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;
using RennoNia.Models.Document;
using RennoNia.Models.Enums;
using RennoNia.Models.Extensions;
using DorraNor.ApplicationModule;
using DorraNor.Validations;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorraNor.ViewModels.Checklist
{
    /// <summary>
    /// Holds the screen state as bindable properties whose setters raise change notification only
    /// when the value differs, and drives all server work through the shared controller.
    /// </summary>
    public class GeneralChecklistViewModel : ViewModelBase
    {
        private ObservableRangeCollection<ChecklistItemViewModel> checklistItems;
        private Validatable<PhraseItemModel> selectedChecklistTemplateItem;
        private ObservableRangeCollection<PhraseItemModel> depots;
        private Validatable<PhraseItemModel> selectedDepot;
        private ObservableRangeCollection<PhraseItemModel> checklistTemplates;
        private int employeeActiveShifts;
        private bool showCreateChecklist;
        private bool showDepotSelection;
        private bool showMissingChecklistReportGuide;

        public ObservableRangeCollection<ChecklistItemViewModel> ChecklistItems { get => checklistItems; set { if (Equals(checklistItems, value)) return; checklistItems = value; OnPropertyChanged(); } }
        public Validatable<PhraseItemModel> SelectedChecklistTemplateItem { get => selectedChecklistTemplateItem; set { if (Equals(selectedChecklistTemplateItem, value)) return; selectedChecklistTemplateItem = value; OnPropertyChanged(); } }
        public ObservableRangeCollection<PhraseItemModel> Depots { get => depots; set { if (Equals(depots, value)) return; depots = value; OnPropertyChanged(); } }
        /// <summary>
        /// Assigning a new Validatable runs OnSelectedDepotChanged, just as a change of its Value
        /// does through OnValueChanged, so either path reloads the templates.
        /// </summary>
        public Validatable<PhraseItemModel> SelectedDepot { get => selectedDepot; set { if (Equals(selectedDepot, value)) return; selectedDepot = value; OnSelectedDepotChanged(); OnPropertyChanged(); } }
        public ObservableRangeCollection<PhraseItemModel> ChecklistTemplates { get => checklistTemplates; set { if (Equals(checklistTemplates, value)) return; checklistTemplates = value; OnPropertyChanged(); } }
        public int EmployeeActiveShifts { get => employeeActiveShifts; set { if (employeeActiveShifts == value) return; employeeActiveShifts = value; OnPropertyChanged(); } }
        public bool ShowCreateChecklist { get => showCreateChecklist; set { if (showCreateChecklist == value) return; showCreateChecklist = value; OnPropertyChanged(); } }
        public bool ShowDepotSelection { get => showDepotSelection; set { if (showDepotSelection == value) return; showDepotSelection = value; OnPropertyChanged(); } }
        public bool ShowMissingChecklistReportGuide { get => showMissingChecklistReportGuide; set { if (showMissingChecklistReportGuide == value) return; showMissingChecklistReportGuide = value; OnPropertyChanged(); } }

        private ICommand   addChecklistCommand;
        private ICommand   cancelChecklistCommand;
        private ICommand   reloadChecklistItemsCommand;
        private ICommand   viewChecklistReportCommand;
        private ICommand   openChecklistReportInAppCommand;

        public ICommand AddChecklistCommand { get => addChecklistCommand; set { if (Equals(addChecklistCommand, value)) return; addChecklistCommand = value; OnPropertyChanged(); } }
        public ICommand CancelChecklistCommand { get => cancelChecklistCommand; set { if (Equals(cancelChecklistCommand, value)) return; cancelChecklistCommand = value; OnPropertyChanged(); } }
        public ICommand ReloadChecklistItemsCommand { get => reloadChecklistItemsCommand; set { if (Equals(reloadChecklistItemsCommand, value)) return; reloadChecklistItemsCommand = value; OnPropertyChanged(); } }
        public ICommand ViewChecklistReportCommand { get => viewChecklistReportCommand; set { if (Equals(viewChecklistReportCommand, value)) return; viewChecklistReportCommand = value; OnPropertyChanged(); } }
        public ICommand OpenChecklistReportInAppCommand { get => openChecklistReportInAppCommand; set { if (Equals(openChecklistReportInAppCommand, value)) return; openChecklistReportInAppCommand = value; OnPropertyChanged(); } }

        /// <summary>
        /// One context per view model; every controller call below goes through it.
        /// </summary>
        private readonly ApplicationContext applicationContext;

        public GeneralChecklistViewModel()
        {
            // Initialize must run after the context exists, because registering SelectedDepot can
            // call OnSelectedDepotChanged, which may start a controller request.
            applicationContext = new ApplicationContext();
            Initialize();
        }

        public override void OnLoad()
        {
            base.OnLoad();
            // Runs on every load, so returning to the screen refreshes depots, templates and the
            // checklist list.
            GetGeneralChecklistModel();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }

        #region Methods

        private void Initialize()
        {
            Depots = new ObservableRangeCollection<PhraseItemModel>();
            ChecklistTemplates = new ObservableRangeCollection<PhraseItemModel>();
            ChecklistItems = new ObservableRangeCollection<ChecklistItemViewModel>();
            // The collections are created first because the SelectedDepot setter runs
            // OnSelectedDepotChanged, which can clear ChecklistTemplates. Commands come last, as
            // their lambdas use the validatables.
            RegisterValidations();
            RegisterCommands();
        }

        /// <summary>
        /// Loads everything the screen needs in one round trip, then hands the model to Update. A
        /// call made while Busy is dropped silently, after the message has been cleared.
        /// </summary>
        public void GetGeneralChecklistModel()
        {
            ClearMessage();
            if (Busy) return;
            if (CrossConnectivity.Current.IsConnected)
            {
                Busy = true;
                // The date sent is today's local date, with the time part removed before
                // formatting.
                var request = new GeneralChecklistRequest { CurrentDate = DateTime.Now.Date.ToDateString() };
                // A transport error string takes precedence over the script result, and result is
                // only read when the error is empty.
                applicationContext.checklistController.GeneralChecklistModel(request, (GenericScriptResult<GeneralChecklistModel> result, string error) =>
                {
                    if (!string.IsNullOrEmpty(error)) { SetMessage(error, true); }
                    else if (!result.IsSuccess) { SetMessage(result.ScriptException.Message, true); }
                    else
                    {
                        Update(result.Model);
                    }
                    // Busy is cleared after Update, whatever the outcome, so a second load cannot
                    // start while the lists are being replaced.
                    Busy = false;
                });
            }
            else { SetMessage("Network connection required.", true); }
        }

        /// <summary>
        /// Removes a checklist on the server and then from the list. An id not present in
        /// ChecklistItems does nothing and shows no message.
        /// </summary>
        public void DeleteChecklist(int checkListId)
        {
            ClearMessage();
            if (Busy) return;
            if (CrossConnectivity.Current.IsConnected)
            {
                // The item is captured before the request, so the removal after success works on
                // the same instance even if the list was replaced meanwhile. SingleOrDefault
                // throws if two items share the id.
                var checklistItem = ChecklistItems.SingleOrDefault(c => c.ChecklistId == checkListId);
                if (checklistItem != null)
                {
                    Busy = true;
                    var request = new LinkedItem { Id = checkListId };
                    applicationContext.checklistController.DeleteChecklist(request, (GenericScriptResult<bool> result, string error) =>
                    {
                        // Busy is cleared first so that each early return below still leaves the
                        // screen usable.
                        Busy = false;
                        if (!string.IsNullOrEmpty(error)) {  SetMessage(error, true); return; }
                        if (!result.IsSuccess) {  SetMessage(result.ScriptException.Message, true); return; }
                        // The local list changes only after the server confirms; on failure the
                        // item stays visible.
                        ChecklistItems.Remove(checklistItem);
                    });
                }
            }
            else { SetMessage("Network connection required.", true); }
        }

        public void StartNewChecklist()
        {
            ClearMessage();
            if (Busy) return;
            if (CrossConnectivity.Current.IsConnected)
            {
                // Only the template is validated. The depot is not, because of the fallback to the
                // first depot; with no depots none is sent and the server refuses the template.
                if (SelectedChecklistTemplateItem.Validate())
                {
                    Busy = true;
                    // Example: with one depot the selector is hidden and SelectedDepot stays
                    // empty, so DepotId comes from Depots[0]; with a chosen depot its own id is
                    // used.
                    var request = new CreateChecklistRequest {
                        DepotId = SelectedDepot.Value.HasValue() ? SelectedDepot.Value.Id.GetValue<byte?>() : Depots.FirstOrDefault()?.Id.GetValue<byte?>(),
                        ChecklistTemplateId = SelectedChecklistTemplateItem.Value.Id,
                        ChecklistTemplateTitle = SelectedChecklistTemplateItem.Value.Text,
                        StartDateTime = DateTime.Now.ToDateString(Constants.DefaultDateTimeFormat),
                    };
                    // On success the form closes and the new checklist id is broadcast, leaving
                    // subscribers to react; ChecklistItems is not reloaded here.
                    applicationContext.checklistController.CreateShiftCheckList(request, (GenericScriptResult<ChecklistItemModel> result, string error) =>
                    {
                        Busy = false;
                        if (!string.IsNullOrEmpty(error)) { SetMessage(error, true); return; }
                        if (!result.IsSuccess) { SetMessage(result.ScriptException.Message, true); return; }
                        var model = result.Model;
                        ShowCreateChecklist = false;
                        MessagingCenter.Send(this, MessageTypes.OnChecklistCreated.ToString(), model.ChecklistId.Value);
                    });
                }
            }
            else { SetMessage("Network connection required.", true); }
        }

        /// <summary>
        /// Replaces all lists from one server model and resets the form to closed, so a reload
        /// discards a half-filled create form.
        /// </summary>
        private void Update(GeneralChecklistModel model)
        {
            Depots.ReplaceRange(model.Depots);
            ChecklistTemplates.ReplaceRange(model.ChecklistTemplates);
            UpdateChecklists(model.ChecklistItems);
            EmployeeActiveShifts = model.EmployeeActiveShifts;
            // The depot picker appears only with two or more depots; with zero or one there is
            // nothing to choose.
            ShowDepotSelection = Depots.Count > 1;
            ShowCreateChecklist = false;
        }

        /// <summary>
        /// Rebuilds the checklist rows from server models and swaps them in with a single
        /// ReplaceRange, so bindings see one reset rather than one change per item.
        /// </summary>
        private void UpdateChecklists(List<ChecklistItemModel> models)
        {
            var checklistViewItems = new List<ChecklistItemViewModel>();
            foreach (var model in models)
            {
                var viewModel = new ChecklistItemViewModel();
                viewModel.Update(model, false, false);
                // Only unsubmitted checklists offer delete.
                viewModel.CanDelete = !viewModel.Submitted;
                checklistViewItems.Add(viewModel);
            }
            ChecklistItems.ReplaceRange(checklistViewItems);
            // The guide is shown when at least one row can load a missing-checklist report, and
            // hidden when the list is empty.
            ShowMissingChecklistReportGuide = ChecklistItems.Any(c => c.CanLoadMissingChecklistReport);
        }

        /// <summary>
        /// Refetches the template list for the chosen depot, or clears it when no depot is chosen.
        /// </summary>
        private void OnSelectedDepotChanged()
        {
            var depot = SelectedDepot.Value;
            if (depot.HasValue())
            {
                ClearMessage();
                // The Busy check comes after ClearMessage, so a depot change during another
                // request clears the message but does not fetch templates; the old list then
                // stays.
                if (Busy) return;
                if (CrossConnectivity.Current.IsConnected)
                {
                    Busy = true;
                    var request = new LinkedItem { Id = depot.Id };
                    applicationContext.checklistController.GeneralChecklistTemplates(request, (GenericScriptResult<List<PhraseItemModel>> result, string error) =>
                    {
                        if (!string.IsNullOrEmpty(error)) { SetMessage(error, true); }
                        else if (!result.IsSuccess) { SetMessage(result.ScriptException.Message, true); }
                        else
                        {
                            ChecklistTemplates.ReplaceRange(result.Model);
                        }
                        Busy = false;
                    });
                }
                else { SetMessage("Network connection required.", true); }
            }
            else
            {
                // Without a depot the template list is emptied locally, with no server call.
                ChecklistTemplates.Clear();
            }
        }

        /// <summary>
        /// Refreshes only the checklist rows; depots, templates and the create form are left as
        /// they are.
        /// </summary>
        private void ReloadChecklistItems()
        {
            ClearMessage();
            if (Busy) return;
            if (CrossConnectivity.Current.IsConnected)
            {
                Busy = true;
                applicationContext.checklistController.GeneralChecklistItems((GenericScriptResult<List<ChecklistItemModel>> result, string error) =>
                {
                    if (!string.IsNullOrEmpty(error)) { SetMessage(error, true); }
                    else if (!result.IsSuccess) { SetMessage(result.ScriptException.Message, true); }
                    else
                    {
                        UpdateChecklists(result.Model);
                    }
                    Busy = false;
                });
            }
            else { SetMessage("Network connection required.", true); }
        }

        /// <summary>
        /// There is no connectivity check before the call. Offline, a report already in the cache is
        /// returned without any network access.
        /// </summary>
        private void DownloadChecklistDocument(LinkedItem checklist, string documentUrl, Action<string> callback)
        {
            // Busy is set without checking it first, so a download can start while another request
            // is running.
            Busy = true;
            var fileName = Path.GetFileName(documentUrl);
            // The cache key is just the file name from the URL. Two reports whose URLs end in the
            // same name share one cached file, so it is reused only while offline.
            var filePath = Path.Combine(FileSystem.CacheDirectory, fileName);
            if (File.Exists(filePath) && !CrossConnectivity.Current.IsConnected)
            {
                Busy = false;
                callback(filePath);
                return;
            }

            // Stays empty unless the bytes are written, so callers receive an empty path for every
            // failure and can test for it.
            var downloadedFilePath = string.Empty;
            var request = new DownloadDocumentRequest() { DocumentRecord = checklist };
            applicationContext.checklistController.DownloadChecklistDocument(request, (GenericScriptResult<byte[]> result, string error) =>
            {
                if (!string.IsNullOrEmpty(error)) { SetMessage(error, true); }
                else if (!result.IsSuccess) { SetMessage(result.ScriptException.Message, true); }
                else
                {
                    var bytes = result.Model;
                    if (bytes != null)
                    {
                        try
                        {
                            // A fresh download overwrites any cached file of the same name, so
                            // online views always get the server copy.
                            File.WriteAllBytes(filePath, bytes);
                            downloadedFilePath = filePath;
                        }
                        catch (Exception ex) { SetMessage("Failed to save file. " + ex.Message, true); }
                    }
                    else { SetMessage("Invalid document. Document does not exist.", true); }
                }
                Busy = false;
                // The callback runs on every path after the request, with either the saved path or
                // an empty string.
                callback(downloadedFilePath);
            });
        }

        #endregion

        #region Registers

        /// <summary>
        /// Wires the commands the view binds to; all work goes through the methods above.
        /// </summary>
        private void RegisterCommands()
        {
            AddChecklistCommand = new Command(() => { ShowCreateChecklist = true; });
            // Clearing validation errors on cancel stops a stale "template is required" error from
            // showing when the form is reopened.
            CancelChecklistCommand = new Command<string>((start) => { SelectedChecklistTemplateItem.ClearErrors(); ShowCreateChecklist = false; });
            ReloadChecklistItemsCommand = new Command(() => { ReloadChecklistItems(); });
            // Opens the report with OpenDocument. Rows that are missing or cannot download a
            // report are ignored without a message.
            ViewChecklistReportCommand = new Command<int>((checklistId) => {
                ClearMessage();
                var checklistItem = ChecklistItems.SingleOrDefault(c => c.ChecklistId == checklistId);
                if(checklistItem != null && checklistItem.CanDownloadChecklistReport)
                {
                    // The callback is an async lambda passed as Action<string>, so the caller does
                    // not wait for the document to open.
                    DownloadChecklistDocument(checklistItem.Checklist, checklistItem.ChecklistReportURL, async (string filePath) => {
                        if(!string.IsNullOrEmpty(filePath)) { await OpenDocument(filePath); }
                    });
                }
            });
            // Same lookup and download as the view command, but the saved file is opened inside
            // the app with OpenDocumentInApp.
            OpenChecklistReportInAppCommand = new Command<int>((checklistId) => {
                ClearMessage();
                var checklistItem = ChecklistItems.SingleOrDefault(c => c.ChecklistId == checklistId);
                if (checklistItem != null && checklistItem.CanDownloadChecklistReport)
                {
                    DownloadChecklistDocument(checklistItem.Checklist, checklistItem.ChecklistReportURL, async (string filePath) => {
                        if (!string.IsNullOrEmpty(filePath)) { await OpenDocumentInApp(filePath); }
                    });
                }
            });
        }

        /// <summary>
        /// Only the template selection has a required rule; StartNewChecklist validates it before
        /// building the request.
        /// </summary>
        private void RegisterValidations()
        {
            SelectedChecklistTemplateItem = new Validatable<PhraseItemModel>();
            SelectedChecklistTemplateItem.ValidationRules.Add(new RequiredValidationRule<PhraseItemModel>
            {
                DataType = DataTypes.DropDownList,
                Error = "Checklist template is required.",
            });
            // Assigning through the property runs OnSelectedDepotChanged once before
            // OnValueChanged is set.
            SelectedDepot = new Validatable<PhraseItemModel>();
            // From here on, changing SelectedDepot.Value from the picker triggers the template
            // reload.
            SelectedDepot.OnValueChanged = new Action(() => OnSelectedDepotChanged());
        }

        #endregion
    }
}
