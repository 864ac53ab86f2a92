/*
 * Backs the shift details screen by loading one shift for one shift employee from the shift
 * controller. The result is mapped into bindable properties and collections, and commands are
 * exposed for tabs, documents, checklists, maps and calls. SetShift must be called before OnLoad,
 * because every request uses the ids it stores. Role flags and shift settings from the load feed
 * computed properties such as CanAddDocket, CanEditDocket and the permit buttons, so setters
 * re-raise the change events of whichever computed values read them. Most network methods return
 * early while the base Busy flag is set, and docket and checklist navigation is signalled through
 * MessagingCenter.
 */
using MvvmHelpers;
using NodaTime;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RennoNia.Models;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;
using RennoNia.Models.Document;
using RennoNia.Models.Extensions;
using RennoNia.Models.Shift;
using RennoNia.Models.Shift.Docket;
using DorraNor.ApplicationModule;
using DorraNor.Models;
using DorraNor.Providers;
using DorraNor.Services;
using DorraNor.ViewModels.Checklist;
using Xamarin.Essentials;
using Xamarin.Forms;
using RennoNia.Models.Enums;
using static DorraNor.Providers.AppSetupProvider;

namespace DorraNor.ViewModels.Shift
{
    /// <summary>
    /// Most state here is either a plain bindable value filled by Update or a computed getter with
    /// no backing field. Computed getters only refresh in the view when some setter raises their
    /// name, which is why the setters below raise long lists of related property names.
    /// </summary>
    public class ShiftDetailsViewModel : ViewModelBase
    {
        ShiftViewModel _shiftViewModel;
        /// <summary>
        /// Update replaces this with a fresh ShiftViewModel on every load instead of changing the
        /// existing one, so a binding sees one change event. GetDocuments sends
        /// ShiftViewModel.Shift and LoadMapCommand reads its coordinates, so both use whatever the
        /// last successful load produced, or the blank instance from the constructor before that.
        /// </summary>
        public ShiftViewModel ShiftViewModel
        {
            get
            {
                return _shiftViewModel;
            }
            set
            {
                if (Equals(_shiftViewModel, value)) return;
                _shiftViewModel = value;
                OnPropertyChanged(nameof(ShiftViewModel));
            }
        }

        ObservableRangeCollection<GroupViewModel<string, ShiftEmployeeViewModel>> _trafficControllerGroups;
        /// <summary>
        /// Holds up to three groups, in the order supervisors, team leaders and controllers. Update
        /// builds the groups and swaps them in with ReplaceRange, so the collection object bound by
        /// the view stays the same.
        /// </summary>
        public ObservableRangeCollection<GroupViewModel<string, ShiftEmployeeViewModel>> TrafficControllerGroups
        {
            get
            {
                return _trafficControllerGroups;
            }
            set
            {
                if (Equals(_trafficControllerGroups, value)) return;
                _trafficControllerGroups = value;
                OnPropertyChanged(nameof(TrafficControllerGroups));
            }
        }

        ObservableRangeCollection<ShiftVehicleViewModel> _vehicles;
        public ObservableRangeCollection<ShiftVehicleViewModel> Vehicles
        {
            get
            {
                return _vehicles;
            }
            set
            {
                if (Equals(_vehicles, value)) return;
                _vehicles = value;
                OnPropertyChanged(nameof(Vehicles));
            }
        }

        ObservableRangeCollection<ShiftArrowBoardViewModel> _arrowBoards;
        public ObservableRangeCollection<ShiftArrowBoardViewModel> ArrowBoards
        {
            get
            {
                return _arrowBoards;
            }
            set
            {
                if (Equals(_arrowBoards, value)) return;
                _arrowBoards = value;
                OnPropertyChanged(nameof(ArrowBoards));
            }
        }

        /// <summary>
        /// Keeps the full document list from the last documents load. ShiftDocuments is the
        /// collection the view binds to. UpdateShiftDocuments sets both from the same list and
        /// clears the search text, so after a load the two hold the same items.
        /// </summary>
        public List<ShiftDocumentItemModel> ShiftDocumentsSource { get; set; }

        ObservableRangeCollection<ShiftDocumentItemModel> _shiftDocuments;
        public ObservableRangeCollection<ShiftDocumentItemModel> ShiftDocuments
        {
            get
            {
                return _shiftDocuments;
            }
            set
            {
                if (Equals(_shiftDocuments, value)) return;
                _shiftDocuments = value;
                OnPropertyChanged(nameof(ShiftDocuments));
            }
        }

        string _shiftDocumentSearchText;
        /// <summary>
        /// Holds the document search text only; this class applies no filtering when it changes.
        /// UpdateShiftDocuments resets it to empty whenever documents are reloaded.
        /// </summary>
        public string ShiftDocumentSearchText
        {
            get
            {
                return _shiftDocumentSearchText;
            }
            set
            {
                if (string.Equals(_shiftDocumentSearchText, value, StringComparison.Ordinal)) return;
                _shiftDocumentSearchText = value;
                OnPropertyChanged(nameof(ShiftDocumentSearchText));
            }
        }

        ObservableRangeCollection<ChecklistItemViewModel> _checklistItems;
        /// <summary>
        /// DeleteChecklist and the report commands look up items here by ChecklistId with
        /// SingleOrDefault, so ids in this collection are expected to be unique; two items with the
        /// same id would make those lookups throw.
        /// </summary>
        public ObservableRangeCollection<ChecklistItemViewModel> ChecklistItems
        {
            get
            {
                return _checklistItems;
            }
            set
            {
                if (Equals(_checklistItems, value)) return;
                _checklistItems = value;
                OnPropertyChanged(nameof(ChecklistItems));
            }
        }

        bool _readOnly;
        /// <summary>
        /// No code in this class assigns ReadOnly; it is only read. Each computed property whose
        /// getter tests ReadOnly is raised here, otherwise the add, edit, view, permit and
        /// take-over buttons would keep their old visibility after a change.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            set
            {
                if (_readOnly == value) return;
                _readOnly = value;
                OnPropertyChanged(nameof(CanEditDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(CanShowAddDocket));
                OnPropertyChanged(nameof(ShowViewDocket));
                OnPropertyChanged(nameof(ShowTakeOverLinkedShiftDocket));
                OnPropertyChanged(nameof(ReadOnly));
            }
        }

        bool _showShiftDetails;
        /// <summary>
        /// Besides choosing the visible tab, this flag gates docket actions: GetCanAddDocket and
        /// GetCanEditDocket both require it. So leaving the Details tab hides the add, edit and
        /// permit buttons even when the user has the rights.
        /// </summary>
        public bool ShowShiftDetails
        {
            get
            {
                return _showShiftDetails;
            }
            set
            {
                if (_showShiftDetails == value) return;
                _showShiftDetails = value;
                OnPropertyChanged(nameof(CanAddDocket));
                OnPropertyChanged(nameof(CanShowAddDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(ShowPreventDocketInfo));
                OnPropertyChanged(nameof(CanEditDocket));
                OnPropertyChanged(nameof(ShowViewDocket));
                OnPropertyChanged(nameof(ShowTakeOverLinkedShiftDocket));
                OnPropertyChanged(nameof(ShowShiftDetails));
            }
        }

        bool _showTC;
        public bool ShowTC
        {
            get
            {
                return _showTC;
            }
            set
            {
                if (_showTC == value) return;
                _showTC = value;
                OnPropertyChanged(nameof(ShowTC));
            }
        }

        bool _showVehicles;
        public bool ShowVehicles
        {
            get
            {
                return _showVehicles;
            }
            set
            {
                if (_showVehicles == value) return;
                _showVehicles = value;
                OnPropertyChanged(nameof(ShowVehicles));
            }
        }

        bool _showArrowBoards;
        public bool ShowArrowBoards
        {
            get
            {
                return _showArrowBoards;
            }
            set
            {
                if (_showArrowBoards == value) return;
                _showArrowBoards = value;
                OnPropertyChanged(nameof(ShowArrowBoards));
            }
        }

        bool _showDocuments;
        public bool ShowDocuments
        {
            get
            {
                return _showDocuments;
            }
            set
            {
                if (_showDocuments == value) return;
                _showDocuments = value;
                OnPropertyChanged(nameof(ShowDocuments));
            }
        }

        bool _showChecklists;
        public bool ShowChecklists
        {
            get
            {
                return _showChecklists;
            }
            set
            {
                if (_showChecklists == value) return;
                _showChecklists = value;
                OnPropertyChanged(nameof(ShowChecklists));
            }
        }

        int? _shiftDocketId;
        /// <summary>
        /// A null id means the shift has no docket yet. Setting an id, as AddShiftDocket does after
        /// creating one, flips HasDocket, which turns CanAddDocket off and lets GetCanEditDocket
        /// run its rules, so all dependent visibility properties are raised together.
        /// </summary>
        public int? ShiftDocketId
        {
            get
            {
                return _shiftDocketId;
            }
            set
            {
                if (Nullable.Equals(_shiftDocketId, value)) return;
                _shiftDocketId = value;
                OnPropertyChanged(nameof(HasDocket));
                OnPropertyChanged(nameof(CanAddDocket));
                OnPropertyChanged(nameof(CanShowAddDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(ShowPreventDocketInfo));
                OnPropertyChanged(nameof(CanEditDocket));
                OnPropertyChanged(nameof(ShowViewDocket));
                OnPropertyChanged(nameof(ShiftDocketId));
            }
        }

        DateTime? _siteStartDateTime;
        /// <summary>
        /// Drives ShiftStarted through GetShiftStarted. The setter raises every property that
        /// depends on whether the shift has started, so a new start time from a load updates the
        /// add-docket gate straight away.
        /// </summary>
        public DateTime? SiteStartDateTime
        {
            get
            {
                return _siteStartDateTime;
            }
            set
            {
                if (Nullable.Equals(_siteStartDateTime, value)) return;
                _siteStartDateTime = value;
                OnPropertyChanged(nameof(ShiftStarted));
                OnPropertyChanged(nameof(CanShowAddDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(ShowPreventDocketInfo));
                OnPropertyChanged(nameof(SiteStartDateTime));
            }
        }

        bool shiftStarted;
        /// <summary>
        /// The getter recomputes the value from SiteStartDateTime and the current clock and stores
        /// it in the field on each read. The setter therefore only decides whether the dependent
        /// change events fire; a later read still returns the clock-based value, whatever was
        /// assigned.
        /// </summary>
        public bool ShiftStarted
        {
            get
            {
                shiftStarted = GetShiftStarted();
                return shiftStarted;
            }
            set
            {
                if (shiftStarted == value) return;
                shiftStarted = value;
                OnPropertyChanged(nameof(CanShowAddDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(ShowPreventDocketInfo));
                OnPropertyChanged(nameof(ShiftStarted));
            }
        }

        bool _restrictDocketEditToCreatedBy;
        /// <summary>
        /// When true, GetCanEditDocket lets only the docket's creator edit it and skips every other
        /// rule, including the supervisor and team-leader checks.
        /// </summary>
        public bool RestrictDocketEditToCreatedBy
        {
            get
            {
                return _restrictDocketEditToCreatedBy;
            }
            set
            {
                if (_restrictDocketEditToCreatedBy == value) return;
                _restrictDocketEditToCreatedBy = value;
                OnPropertyChanged(nameof(CanEditDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(ShowViewDocket));
                OnPropertyChanged(nameof(RestrictDocketEditToCreatedBy));
            }
        }

        /// <summary>
        /// Derived from ShiftDocketId only, so the ShiftDocketId setter is the single place that
        /// raises its change.
        /// </summary>
        public bool HasDocket { get { return ShiftDocketId != null; } }

        bool _docketCreatedByMe;
        public bool DocketCreatedByMe
        {
            get
            {
                return _docketCreatedByMe;
            }
            set
            {
                if (_docketCreatedByMe == value) return;
                _docketCreatedByMe = value;
                OnPropertyChanged(nameof(CanEditDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(ShowViewDocket));
                OnPropertyChanged(nameof(DocketCreatedByMe));
            }
        }

        string _docketCreatedByEmployeeName;
        public string DocketCreatedByEmployeeName
        {
            get
            {
                return _docketCreatedByEmployeeName;
            }
            set
            {
                if (string.Equals(_docketCreatedByEmployeeName, value, StringComparison.Ordinal)) return;
                _docketCreatedByEmployeeName = value;
                OnPropertyChanged(nameof(DocketCreatedByEmployeeName));
            }
        }

        bool _docketCreatedByLinkedSupervisor;
        public bool DocketCreatedByLinkedSupervisor
        {
            get
            {
                return _docketCreatedByLinkedSupervisor;
            }
            set
            {
                if (_docketCreatedByLinkedSupervisor == value) return;
                _docketCreatedByLinkedSupervisor = value;
                OnPropertyChanged(nameof(CanEditDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(ShowViewDocket));
                OnPropertyChanged(nameof(DocketCreatedByLinkedSupervisor));
            }
        }

        bool _hasApprovedDocket;
        /// <summary>
        /// Chooses which page EditShiftDocket asks for: the approval page when true, the normal
        /// docket page when false. It does not take part in the add or edit rights.
        /// </summary>
        public bool HasApprovedDocket
        {
            get
            {
                return _hasApprovedDocket;
            }
            set
            {
                if (_hasApprovedDocket == value) return;
                _hasApprovedDocket = value;
                OnPropertyChanged(nameof(HasApprovedDocket));
            }
        }

        bool _supervisor;
        /// <summary>
        /// Supervisor rights give add and edit access on their own in GetCanAddDocket and
        /// GetCanEditDocket, and are one of the four conditions SetCanTakeOverLinkedShiftDocket
        /// needs.
        /// </summary>
        public bool Supervisor
        {
            get
            {
                return _supervisor;
            }
            set
            {
                if (_supervisor == value) return;
                _supervisor = value;
                OnPropertyChanged(nameof(CanAddDocket));
                OnPropertyChanged(nameof(CanShowAddDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(ShowPreventDocketInfo));
                OnPropertyChanged(nameof(CanEditDocket));
                OnPropertyChanged(nameof(ShowViewDocket));
                OnPropertyChanged(nameof(Supervisor));
            }
        }

        bool _teamLeader;
        public bool TeamLeader
        {
            get
            {
                return _teamLeader;
            }
            set
            {
                if (_teamLeader == value) return;
                _teamLeader = value;
                OnPropertyChanged(nameof(CanAddDocket));
                OnPropertyChanged(nameof(CanShowAddDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(ShowPreventDocketInfo));
                OnPropertyChanged(nameof(CanEditDocket));
                OnPropertyChanged(nameof(ShowViewDocket));
                OnPropertyChanged(nameof(TeamLeader));
            }
        }

        string _smsComments;
        public string SMSComments
        {
            get
            {
                return _smsComments;
            }
            set
            {
                if (string.Equals(_smsComments, value, StringComparison.Ordinal)) return;
                _smsComments = value;
                OnPropertyChanged(nameof(SMSComments));
            }
        }

        string _depotStartDateText;
        public string DepotStartDateText
        {
            get
            {
                return _depotStartDateText;
            }
            set
            {
                if (string.Equals(_depotStartDateText, value, StringComparison.Ordinal)) return;
                _depotStartDateText = value;
                OnPropertyChanged(nameof(DepotStartDateText));
            }
        }

        string _depotStartTime;
        public string DepotStartTime
        {
            get
            {
                return _depotStartTime;
            }
            set
            {
                if (string.Equals(_depotStartTime, value, StringComparison.Ordinal)) return;
                _depotStartTime = value;
                OnPropertyChanged(nameof(DepotStartTime));
            }
        }

        string _siteStartDateText;
        public string SiteStartDateText
        {
            get
            {
                return _siteStartDateText;
            }
            set
            {
                if (string.Equals(_siteStartDateText, value, StringComparison.Ordinal)) return;
                _siteStartDateText = value;
                OnPropertyChanged(nameof(SiteStartDateText));
            }
        }

        string _siteStartTime;
        public string SiteStartTime
        {
            get
            {
                return _siteStartTime;
            }
            set
            {
                if (string.Equals(_siteStartTime, value, StringComparison.Ordinal)) return;
                _siteStartTime = value;
                OnPropertyChanged(nameof(SiteStartTime));
            }
        }

        string _workType;
        public string WorkType
        {
            get
            {
                return _workType;
            }
            set
            {
                if (string.Equals(_workType, value, StringComparison.Ordinal)) return;
                _workType = value;
                OnPropertyChanged(nameof(WorkType));
            }
        }

        bool _preventDocketBeforeShiftStart;
        /// <summary>
        /// When true, adding a docket waits until the site start time has passed. Initialize starts
        /// it as true, so the add button stays hidden until a load supplies the real setting.
        /// </summary>
        public bool PreventDocketBeforeShiftStart
        {
            get
            {
                return _preventDocketBeforeShiftStart;
            }
            set
            {
                if (_preventDocketBeforeShiftStart == value) return;
                _preventDocketBeforeShiftStart = value;
                OnPropertyChanged(nameof(CanShowAddDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(ShowPreventDocketInfo));
                OnPropertyChanged(nameof(PreventDocketBeforeShiftStart));
            }
        }

        bool _docketPerEmployee;
        public bool DocketPerEmployee
        {
            get
            {
                return _docketPerEmployee;
            }
            set
            {
                if (_docketPerEmployee == value) return;
                _docketPerEmployee = value;
                OnPropertyChanged(nameof(CanAddDocket));
                OnPropertyChanged(nameof(CanShowAddDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(ShowPreventDocketInfo));
                OnPropertyChanged(nameof(DocketPerEmployee));
            }
        }

        bool _canCreateDocket;
        public bool CanCreateDocket
        {
            get
            {
                return _canCreateDocket;
            }
            set
            {
                if (_canCreateDocket == value) return;
                _canCreateDocket = value;
                OnPropertyChanged(nameof(CanAddDocket));
                OnPropertyChanged(nameof(CanShowAddDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(ShowPreventDocketInfo));
                OnPropertyChanged(nameof(CanCreateDocket));
            }
        }

        bool _createOwnDocket;
        public bool CreateOwnDocket
        {
            get
            {
                return _createOwnDocket;
            }
            set
            {
                if (_createOwnDocket == value) return;
                _createOwnDocket = value;
                OnPropertyChanged(nameof(CanAddDocket));
                OnPropertyChanged(nameof(CanShowAddDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(ShowPreventDocketInfo));
                OnPropertyChanged(nameof(CreateOwnDocket));
            }
        }

        int _supervisorCount;
        /// <summary>
        /// Team leaders get supervisor-like rights only while this count is zero. Update sets it
        /// from the supervisors in the employee list, so the same team leader can gain or lose add
        /// and edit rights between loads.
        /// </summary>
        public int SupervisorCount
        {
            get
            {
                return _supervisorCount;
            }
            set
            {
                if (_supervisorCount == value) return;
                _supervisorCount = value;
                OnPropertyChanged(nameof(CanAddDocket));
                OnPropertyChanged(nameof(CanShowAddDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(ShowPreventDocketInfo));
                OnPropertyChanged(nameof(CanEditDocket));
                OnPropertyChanged(nameof(ShowViewDocket));
                OnPropertyChanged(nameof(SupervisorCount));
            }
        }

        bool _linkedShift;
        /// <summary>
        /// A linked shift changes both rights rules: adding depends only on
        /// ShiftWithTeamDocketEmployees, and editing a docket the user did not create is refused
        /// unless RestrictDocketEditToCreatedBy is false and the user created it.
        /// </summary>
        public bool LinkedShift
        {
            get
            {
                return _linkedShift;
            }
            set
            {
                if (_linkedShift == value) return;
                _linkedShift = value;
                OnPropertyChanged(nameof(CanAddDocket));
                OnPropertyChanged(nameof(CanShowAddDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(ShowPreventDocketInfo));
                OnPropertyChanged(nameof(CanEditDocket));
                OnPropertyChanged(nameof(ShowViewDocket));
                OnPropertyChanged(nameof(LinkedShift));
            }
        }

        bool _shiftWithTeamDocketEmployees;
        public bool ShiftWithTeamDocketEmployees
        {
            get
            {
                return _shiftWithTeamDocketEmployees;
            }
            set
            {
                if (_shiftWithTeamDocketEmployees == value) return;
                _shiftWithTeamDocketEmployees = value;
                OnPropertyChanged(nameof(CanAddDocket));
                OnPropertyChanged(nameof(CanShowAddDocket));
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(ShowPreventDocketInfo));
                OnPropertyChanged(nameof(ShiftWithTeamDocketEmployees));
            }
        }

        /// <summary>
        /// Recomputed on each read; see GetCanAddDocket for the rules. It ignores ReadOnly and the
        /// start-time gate, which CanShowAddDocket adds on top.
        /// </summary>
        public bool CanAddDocket { get { return GetCanAddDocket(); } }
        /// <summary>
        /// Combines the edit rules with ReadOnly. ShowViewDocket uses the same rules with ReadOnly
        /// inverted, so when the rules allow access exactly one of the two is true.
        /// </summary>
        public bool CanEditDocket { get { return !ReadOnly && GetCanEditDocket(); } }
        public bool CanShowAddDocket
        {
            get
            {
                // The start-time part reduces to "not prevented, or already started". Example:
                // PreventDocketBeforeShiftStart true and SiteStartDateTime one hour ahead gives
                // false, so the button hides and ShowPreventDocketInfo shows instead; once that
                // hour passes, the next read gives true, as long as a change event prompts the
                // view to read again.
                return !ReadOnly && CanAddDocket && (!PreventDocketBeforeShiftStart || (PreventDocketBeforeShiftStart && ShiftStarted));
            }
        }
        /// <summary>
        /// Offers a view-only entry to the docket for users who could edit it but are in read-only
        /// mode.
        /// </summary>
        public bool ShowViewDocket { get { return ReadOnly && GetCanEditDocket(); } }
        /// <summary>
        /// True exactly when the user could add a docket but the start-time gate blocks it, so the
        /// view can explain why the add button is missing. It does not test ReadOnly.
        /// </summary>
        public bool ShowPreventDocketInfo { get { return CanAddDocket && PreventDocketBeforeShiftStart && !ShiftStarted; } }

        bool _showCreateChecklist;
        public bool ShowCreateChecklist
        {
            get
            {
                return _showCreateChecklist;
            }
            set
            {
                if (_showCreateChecklist == value) return;
                _showCreateChecklist = value;
                OnPropertyChanged(nameof(ShowCreateChecklist));
            }
        }

        string _personalProtectionEquipments;
        public string PersonalProtectionEquipments
        {
            get
            {
                return _personalProtectionEquipments;
            }
            set
            {
                if (string.Equals(_personalProtectionEquipments, value, StringComparison.Ordinal)) return;
                _personalProtectionEquipments = value;
                OnPropertyChanged(nameof(PersonalProtectionEquipments));
            }
        }

        bool _enableShiftPermit;
        /// <summary>
        /// Master switch for both permit buttons; when false neither ShowShiftPermitActivation nor
        /// ShowShiftPermitDeactivation can be true.
        /// </summary>
        public bool EnableShiftPermit
        {
            get
            {
                return _enableShiftPermit;
            }
            set
            {
                if (_enableShiftPermit == value) return;
                _enableShiftPermit = value;
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(EnableShiftPermit));
            }
        }

        string _shiftPermitName;
        public string ShiftPermitName
        {
            get
            {
                return _shiftPermitName;
            }
            set
            {
                if (string.Equals(_shiftPermitName, value, StringComparison.Ordinal)) return;
                _shiftPermitName = value;
                OnPropertyChanged(nameof(ShiftPermitName));
            }
        }

        string _permitActivatedDateTime;
        /// <summary>
        /// Stored as the formatted text the server or ActivateShiftPermit supplied, not parsed.
        /// Only empty or non-empty matters to the permit buttons: empty means not yet activated.
        /// </summary>
        public string PermitActivatedDateTime
        {
            get
            {
                return _permitActivatedDateTime;
            }
            set
            {
                if (string.Equals(_permitActivatedDateTime, value, StringComparison.Ordinal)) return;
                _permitActivatedDateTime = value;
                OnPropertyChanged(nameof(ShowShiftPermitActivation));
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(PermitActivatedDateTime));
            }
        }

        string _permitDeactivatedDateTime;
        public string PermitDeactivatedDateTime
        {
            get
            {
                return _permitDeactivatedDateTime;
            }
            set
            {
                if (string.Equals(_permitDeactivatedDateTime, value, StringComparison.Ordinal)) return;
                _permitDeactivatedDateTime = value;
                OnPropertyChanged(nameof(ShowShiftPermitDeactivation));
                OnPropertyChanged(nameof(PermitDeactivatedDateTime));
            }
        }

        public bool ShowShiftPermitActivation
        {
            get
            {
                // The activate button shows only while the permit is enabled and not yet
                // activated, and only to users who could add or edit the docket. Example: enabled,
                // no activation time, CanEditDocket true and not read-only gives true.
                if (EnableShiftPermit && string.IsNullOrEmpty(PermitActivatedDateTime))
                {
                    if (CanShowAddDocket || CanEditDocket)
                    {
                        return !ReadOnly;
                    }
                }
                return false;
            }
        }

        public bool ShowShiftPermitDeactivation
        {
            get
            {
                // The deactivate button needs an activation time and no deactivation time, so the
                // two buttons never show together and a deactivated permit shows neither. The same
                // docket-rights and ReadOnly checks apply as for activation.
                if (EnableShiftPermit && !string.IsNullOrEmpty(PermitActivatedDateTime) && string.IsNullOrEmpty(PermitDeactivatedDateTime))
                {
                    if (CanShowAddDocket || CanEditDocket)
                    {
                        return !ReadOnly;
                    }
                }
                return false;
            }
        }

        bool _showSiteContactDetails;
        public bool ShowSiteContactDetails
        {
            get
            {
                return _showSiteContactDetails;
            }
            set
            {
                if (_showSiteContactDetails == value) return;
                _showSiteContactDetails = value;
                OnPropertyChanged(nameof(ShowSiteContactDetails));
            }
        }

        bool _canTakeOverLinkedShiftDocket;
        /// <summary>
        /// Set only by SetCanTakeOverLinkedShiftDocket, which runs after every load and after a
        /// successful take-over.
        /// </summary>
        public bool CanTakeOverLinkedShiftDocket
        {
            get
            {
                return _canTakeOverLinkedShiftDocket;
            }
            set
            {
                if (_canTakeOverLinkedShiftDocket == value) return;
                _canTakeOverLinkedShiftDocket = value;
                OnPropertyChanged(nameof(ShowTakeOverLinkedShiftDocket));
                OnPropertyChanged(nameof(CanTakeOverLinkedShiftDocket));
            }
        }

        public bool ShowTakeOverLinkedShiftDocket
        {
            get
            {
                // Also requires the Details tab, so switching tabs hides the take-over button
                // without changing the underlying right.
                return !ReadOnly && CanTakeOverLinkedShiftDocket && ShowShiftDetails;
            }
        }

        bool _showMissingChecklistReportGuide;
        public bool ShowMissingChecklistReportGuide
        {
            get
            {
                return _showMissingChecklistReportGuide;
            }
            set
            {
                if (_showMissingChecklistReportGuide == value) return;
                _showMissingChecklistReportGuide = value;
                OnPropertyChanged(nameof(ShowMissingChecklistReportGuide));
            }
        }

        ChecklistTemplateItem _selectedChecklistTemplate;
        /// <summary>
        /// Bound to the template picker shown after AddChecklistCommand. StartNewChecklist reads
        /// its template id and refuses to start when it is null or has no template.
        /// </summary>
        public ChecklistTemplateItem SelectedChecklistTemplate
        {
            get
            {
                return _selectedChecklistTemplate;
            }
            set
            {
                if (Equals(_selectedChecklistTemplate, value)) return;
                _selectedChecklistTemplate = value;
                OnPropertyChanged(nameof(SelectedChecklistTemplate));
            }
        }

        List<ChecklistTemplateItem> _checklistTemplates;
        /// <summary>
        /// Replaced wholesale by each load. GetMissingRequiredChecklistTemplates and
        /// StartNewChecklist search it, so it must not be null when those run; Initialize starts it
        /// as an empty list.
        /// </summary>
        public List<ChecklistTemplateItem> ChecklistTemplates
        {
            get
            {
                return _checklistTemplates;
            }
            set
            {
                if (Equals(_checklistTemplates, value)) return;
                _checklistTemplates = value;
                OnPropertyChanged(nameof(ChecklistTemplates));
            }
        }

        ICommand _showShiftDetailsCommand;
        /// <summary>
        /// This and the other command properties are filled once by RegisterCommands during
        /// construction; the setters exist so the view is notified if a command object is ever
        /// replaced.
        /// </summary>
        public ICommand ShowShiftDetailsCommand
        {
            get
            {
                return _showShiftDetailsCommand;
            }
            set
            {
                if (Equals(_showShiftDetailsCommand, value)) return;
                _showShiftDetailsCommand = value;
                OnPropertyChanged(nameof(ShowShiftDetailsCommand));
            }
        }

        ICommand _tcDetailsCommand;
        public ICommand TCDetailsCommand
        {
            get
            {
                return _tcDetailsCommand;
            }
            set
            {
                if (Equals(_tcDetailsCommand, value)) return;
                _tcDetailsCommand = value;
                OnPropertyChanged(nameof(TCDetailsCommand));
            }
        }

        ICommand _vehicleDetailsCommand;
        public ICommand VehicleDetailsCommand
        {
            get
            {
                return _vehicleDetailsCommand;
            }
            set
            {
                if (Equals(_vehicleDetailsCommand, value)) return;
                _vehicleDetailsCommand = value;
                OnPropertyChanged(nameof(VehicleDetailsCommand));
            }
        }

        ICommand _arrowboardDetailsCommand;
        public ICommand ArrowboardDetailsCommand
        {
            get
            {
                return _arrowboardDetailsCommand;
            }
            set
            {
                if (Equals(_arrowboardDetailsCommand, value)) return;
                _arrowboardDetailsCommand = value;
                OnPropertyChanged(nameof(ArrowboardDetailsCommand));
            }
        }

        ICommand _documentDetailsCommand;
        public ICommand DocumentDetailsCommand
        {
            get
            {
                return _documentDetailsCommand;
            }
            set
            {
                if (Equals(_documentDetailsCommand, value)) return;
                _documentDetailsCommand = value;
                OnPropertyChanged(nameof(DocumentDetailsCommand));
            }
        }

        ICommand _checklistDetailsCommand;
        public ICommand ChecklistDetailsCommand
        {
            get
            {
                return _checklistDetailsCommand;
            }
            set
            {
                if (Equals(_checklistDetailsCommand, value)) return;
                _checklistDetailsCommand = value;
                OnPropertyChanged(nameof(ChecklistDetailsCommand));
            }
        }

        ICommand _viewChecklistReportCommand;
        public ICommand ViewChecklistReportCommand
        {
            get
            {
                return _viewChecklistReportCommand;
            }
            set
            {
                if (Equals(_viewChecklistReportCommand, value)) return;
                _viewChecklistReportCommand = value;
                OnPropertyChanged(nameof(ViewChecklistReportCommand));
            }
        }

        ICommand _openChecklistReportInAppCommand;
        public ICommand OpenChecklistReportInAppCommand
        {
            get
            {
                return _openChecklistReportInAppCommand;
            }
            set
            {
                if (Equals(_openChecklistReportInAppCommand, value)) return;
                _openChecklistReportInAppCommand = value;
                OnPropertyChanged(nameof(OpenChecklistReportInAppCommand));
            }
        }

        ICommand _makeCallCommand;
        public ICommand MakeCallCommand
        {
            get
            {
                return _makeCallCommand;
            }
            set
            {
                if (Equals(_makeCallCommand, value)) return;
                _makeCallCommand = value;
                OnPropertyChanged(nameof(MakeCallCommand));
            }
        }

        ICommand _addChecklistCommand;
        public ICommand AddChecklistCommand
        {
            get
            {
                return _addChecklistCommand;
            }
            set
            {
                if (Equals(_addChecklistCommand, value)) return;
                _addChecklistCommand = value;
                OnPropertyChanged(nameof(AddChecklistCommand));
            }
        }

        ICommand _startChecklistCommand;
        public ICommand StartChecklistCommand
        {
            get
            {
                return _startChecklistCommand;
            }
            set
            {
                if (Equals(_startChecklistCommand, value)) return;
                _startChecklistCommand = value;
                OnPropertyChanged(nameof(StartChecklistCommand));
            }
        }

        ICommand _loadMapCommand;
        public ICommand LoadMapCommand
        {
            get
            {
                return _loadMapCommand;
            }
            set
            {
                if (Equals(_loadMapCommand, value)) return;
                _loadMapCommand = value;
                OnPropertyChanged(nameof(LoadMapCommand));
            }
        }

        ICommand _loadShiftDocumentCommand;
        public ICommand LoadShiftDocumentCommand
        {
            get
            {
                return _loadShiftDocumentCommand;
            }
            set
            {
                if (Equals(_loadShiftDocumentCommand, value)) return;
                _loadShiftDocumentCommand = value;
                OnPropertyChanged(nameof(LoadShiftDocumentCommand));
            }
        }

        ICommand _openShiftDocumentInAppCommand;
        public ICommand OpenShiftDocumentInAppCommand
        {
            get
            {
                return _openShiftDocumentInAppCommand;
            }
            set
            {
                if (Equals(_openShiftDocumentInAppCommand, value)) return;
                _openShiftDocumentInAppCommand = value;
                OnPropertyChanged(nameof(OpenShiftDocumentInAppCommand));
            }
        }

        /// <summary>
        /// Stored by SetShift. shiftId goes into every shift-level request, and shiftEmployeeId
        /// picks out the current user's own row in Update; both stay zero until SetShift is called.
        /// </summary>
        int shiftId;
        int shiftEmployeeId;

        /// <summary>
        /// Gives access to the shift and checklist controllers that perform every server call in
        /// this class. Each view model creates its own instance in the constructor.
        /// </summary>
        readonly ApplicationContext applicationContext;

        /// <summary>
        /// Initialize runs in the constructor, so all collections exist and the commands are bound
        /// before the view attaches. PreventDocketBeforeShiftStart starts true, so adding is
        /// blocked until the first load.
        /// </summary>
        public ShiftDetailsViewModel()
        {
            ShiftViewModel = new ShiftViewModel();
            applicationContext = new ApplicationContext();
            Initialize();
        }

        #region Public Methods

        /// <summary>
        /// Loading starts on every OnLoad, so returning to the page refreshes the shift. SetShift
        /// must have been called first, or the request carries zero ids.
        /// </summary>
        public override void OnLoad()
        {
            base.OnLoad();
            GetShiftDetails();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }

        /// <summary>
        /// Only stores the ids and starts no load; OnLoad or an explicit GetShiftDetails call
        /// performs the request.
        /// </summary>
        public void SetShift(int shiftId, int shiftEmployeeId)
        {
            this.shiftId = shiftId;
            this.shiftEmployeeId = shiftEmployeeId;
        }

        /// <summary>
        /// Fetches the whole shift in one request and hands a successful model to Update. A
        /// transport error string takes precedence over the result object; otherwise a failed
        /// result shows its exception message. No network leaves the current data in place and
        /// shows a message.
        /// </summary>
        public void GetShiftDetails()
        {
            ClearMessage();
            // Returns silently while another request runs, so a second load started during a busy
            // call is dropped rather than queued.
            if (Busy)
                return;
            if (CrossConnectivity.Current.IsConnected)
            {
                Busy = true;
                var request = new ShiftDetailsRequest();
                request.ShiftId = shiftId;
                request.ShiftEmployeeId = shiftEmployeeId;
                // Sends today's local date, formatted by the ToDateString extension, as a default
                // depot date.
                request.DefaultDepotDate = DateTime.Now.Date.ToDateString();
                // Documents are not part of this load; GetDocuments fetches them when the
                // Documents tab is activated.
                request.LoadShiftDocumentsOnDemand = true;
                applicationContext.shiftController.ShiftDetails(request, (result, error) =>
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        SetMessage(error, true);
                    }
                    else
                    {
                        if (result.IsSuccess)
                        {
                            Update(result.Model);
                        }
                        else
                        {
                            SetMessage(result.ScriptException.Message, true);
                        }
                    }
                    // Busy is cleared after the message or Update, whichever branch ran, so the
                    // next request can start only once this result has been applied.
                    Busy = false;
                });
            }
            else
            {
                SetMessage("Network connection required.", true);
            }
        }

        /// <summary>
        /// Activates the shift permit, attaching the device location when one is available. The
        /// local activation time is set only after the server reports success, which hides the
        /// activate button and, through ShowShiftPermitDeactivation, shows the deactivate one.
        /// </summary>
        public async Task ActivateShiftPermit()
        {
            ClearMessage();
            if (Busy)
                return;
            if (CrossConnectivity.Current.IsConnected)
            {
                Busy = true;
                // The timestamp is captured before the location lookup, so the recorded time is
                // when the user pressed the button, not when the location arrived.
                var request = new ShiftPermitRequest { ShiftId = shiftId, ActionDateTime = DateTime.Now.ToDateString(Constants.DefaultDateTimeFormat) };
                var location = await GetCurrentLocation();
                // A missing location does not block activation; the request is sent without
                // coordinates or address.
                if (location.LocationAvailable)
                {
                    request.Latitude = location.Latitude;
                    request.Longitude = location.Longitude;
                    request.Address = location.Address;
                }
                applicationContext.shiftController.ActivateShiftPermit(request, (result, error) =>
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        SetMessage(error, true);
                    }
                    else
                    {
                        if (result.IsSuccess)
                        {
                            // Reuses the exact string that was sent, so the displayed activation
                            // time matches the server record without a reload.
                            PermitActivatedDateTime = request.ActionDateTime;
                        }
                        else
                        {
                            SetMessage(result.ScriptException.Message, true);
                        }
                    }
                    Busy = false;
                });
            }
            else
            {
                SetMessage("Network connection required.", true);
            }
        }

        /// <summary>
        /// Mirrors ActivateShiftPermit without the location lookup. Success stores the sent
        /// timestamp in PermitDeactivatedDateTime, which makes ShowShiftPermitDeactivation false,
        /// so neither permit button remains.
        /// </summary>
        public void DeactivateShiftPermit()
        {
            ClearMessage();
            if (Busy)
                return;
            if (CrossConnectivity.Current.IsConnected)
            {
                Busy = true;
                var request = new ShiftPermitRequest { ShiftId = shiftId, ActionDateTime = DateTime.Now.ToDateString(Constants.DefaultDateTimeFormat), };
                applicationContext.shiftController.DeactivateShiftPermit(request, (result, error) =>
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        SetMessage(error, true);
                    }
                    else
                    {
                        if (result.IsSuccess)
                        {
                            PermitDeactivatedDateTime = request.ActionDateTime;
                        }
                        else
                        {
                            SetMessage(result.ScriptException.Message, true);
                        }
                    }
                    Busy = false;
                });
            }
            else
            {
                SetMessage("Network connection required.", true);
            }
        }

        /// <summary>
        /// Asks the server to create the shift docket. When the server returns a docket, its id is
        /// stored and the docket page is requested at once; when it returns no model, the caller's
        /// callback receives true. The callback is not called on errors, on the early returns, or
        /// when a docket id came back.
        /// </summary>
        public void AddShiftDocket(Action<bool> callback)
        {
            ClearMessage();
            // Re-checks CanShowAddDocket so a stale button press after rights changed does nothing
            // and shows no message.
            if (Busy || !CanShowAddDocket)
                return;
            if (CrossConnectivity.Current.IsConnected)
            {
                Busy = true;
                ShiftDocketRequest request = new ShiftDocketRequest();
                request.ShiftId = shiftId;
                applicationContext.shiftController.CreateShiftAndEmployeeDocket(request, (result, error) =>
                {
                    // Busy is cleared first here, unlike in the other methods, so EditShiftDocket
                    // and the callback run with Busy already false.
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
                    var model = result.Model;
                    // Setting ShiftDocketId before EditShiftDocket makes HasDocket true, so the
                    // add button disappears and edit rights are recomputed before the docket page
                    // opens.
                    if (model != null)
                    {
                        ShiftDocketId = model.ShiftDocketId;
                        EditShiftDocket();
                    }
                    else
                    {
                        callback(true);
                    }
                });
            }
            else
            {
                SetMessage("Network connection required.", true);
            }
        }

        /// <summary>
        /// Sends a message with this view model as sender; whatever subscribes to these message
        /// names performs the navigation. Approved dockets go to the approval page, others to the
        /// normal docket page.
        /// </summary>
        public void EditShiftDocket()
        {
            if (HasApprovedDocket)
            {
                MessagingCenter.Send(this, MessageTypes.LoadDocketApproval.ToString());
            }
            else
            {
                MessagingCenter.Send(this, MessageTypes.LoadDocket.ToString());
            }
        }

        /// <summary>
        /// Returns display names of required checklists not yet present in ChecklistItems; an empty
        /// list means nothing is missing. Templates required with the docket need one checklist for
        /// the shift, while driver templates need one per qualifying driver, created by that
        /// driver.
        /// </summary>
        public List<string> GetMissingRequiredChecklistTemplates()
        {
            // A template flagged both RequiredWithDocket and RequiredForDriver is excluded here
            // and checked only under the driver rule, so it is never reported twice for the same
            // reason.
            var requiredWithDocketTemplates = ChecklistTemplates.Where(ct => ct.ChecklistTemplate.HasValue() && ct.RequiredWithDocket && !ct.RequiredForDriver);
            // Templates without a ChecklistTemplate value are skipped by both queries, so the
            // later Id.Value reads only see templates that have one.
            var requiredForDriverChecklistTemplates = ChecklistTemplates.Where(ct => ct.ChecklistTemplate.HasValue() && ct.RequiredForDriver);
            var missingChecklistTemplates = new List<string>();
            foreach (var checklistTemplate in requiredWithDocketTemplates)
            {
                var templateId = checklistTemplate.ChecklistTemplate.Id.Value;
                if (!ChecklistItems.Any(c => c.ChecklistTemplateId == templateId))
                {
                    missingChecklistTemplates.Add(checklistTemplate.FormattedChecklistTemplateTitle);
                }
            }
            if (requiredForDriverChecklistTemplates.Any())
            {
                // Only confirmed drivers not marked as no-show count. A driver assigned to two
                // vehicles appears twice in this list, so a missing checklist for that driver is
                // added twice.
                var drivers = Vehicles.Where(v => v.DriverEmployee.HasValue() && v.DriverEmployeeConfirmed && !v.DriverEmployeeNoShow).Select(v => v.DriverEmployee).ToList();
                if (drivers.Any())
                {
                    foreach (var checklistTemplate in requiredForDriverChecklistTemplates)
                    {
                        var templateId = checklistTemplate.ChecklistTemplate.Id.Value;
                        foreach (var driver in drivers)
                        {
                            var driverEmployeeId = driver.Id.Value;
                            if (!ChecklistItems.Any(c => c.ChecklistTemplateId == templateId && c.CreatedByEmployeeId == driverEmployeeId))
                            {
                                // Example: template "Pre-start" required for drivers, drivers A
                                // and B, and only A has created a "Pre-start" checklist; the
                                // result gets one entry, "Pre-start (Driver: B)". With no
                                // qualifying drivers, driver templates add nothing.
                                var checklistName = checklistTemplate.ChecklistTemplate.Name + " (Driver: " + driver.Name + ")";
                                missingChecklistTemplates.Add(checklistName);
                            }
                        }
                    }
                }
            }
            return missingChecklistTemplates;
        }

        /// <summary>
        /// All six flags are cleared first so exactly one tab is visible. An unknown tab name
        /// leaves every tab hidden. Clearing ShowShiftDetails also turns off the docket and
        /// take-over buttons through their dependent properties.
        /// </summary>
        public void ActivateTab(string tab)
        {
            ShowShiftDetails = false;
            ShowTC = false;
            ShowVehicles = false;
            ShowArrowBoards = false;
            ShowDocuments = false;
            ShowChecklists = false;
            // Tab names are matched exactly and case-sensitively; the command parameters from the
            // view must use these strings.
            switch (tab)
            {
                case "Details":
                    ShowShiftDetails = true;
                    break;
                case "TC":
                    ShowTC = true;
                    break;
                case "Vehicles":
                    ShowVehicles = true;
                    break;
                case "ArrowBoards":
                    ShowArrowBoards = true;
                    break;
                case "Documents":
                    ShowDocuments = true;
                    // Documents and checklists are fetched every time their tab is activated, so
                    // they reflect the server even if the shift load is older. Either fetch is
                    // skipped silently if another request is running.
                    GetDocuments();
                    break;
                case "Checklists":
                    ShowChecklists = true;
                    GetChecklists();
                    break;
            }
        }

        /// <summary>
        /// Deletes a checklist on the server and then removes it from the list. An id not found in
        /// ChecklistItems does nothing and shows no message.
        /// </summary>
        public void DeleteChecklist(int checkListId)
        {
            ClearMessage();
            if (Busy)
                return;
            if (CrossConnectivity.Current.IsConnected)
            {
                // The item is captured before the request, so the later Remove takes out that same
                // object even if the collection was refilled meanwhile; if it was refilled, the
                // new copy stays.
                var checklistItem = ChecklistItems.SingleOrDefault(c => c.ChecklistId == checkListId);
                if (checklistItem != null)
                {
                    Busy = true;
                    var request = new LinkedItem { Id = checkListId };
                    applicationContext.checklistController.DeleteChecklist(request, (result, error) =>
                    {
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
                        // Removal happens only after the server confirms success, so a failed
                        // delete leaves the item visible with an error message.
                        ChecklistItems.Remove(checklistItem);
                    });
                }
            }
            else
            {
                SetMessage("Network connection required.", true);
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is Supervisor || (TeamLeader &amp;&amp;
        /// SupervisorCount == 0). Example: TeamLeader true with SupervisorCount 1 gives false; with
        /// SupervisorCount 0 gives true. GetCanAddDocket and GetCanEditDocket repeat the same
        /// expression.
        /// </summary>
        public bool GetCanEditShiftChecklistAsSupervisorOrTeamleader()
        {
            return Supervisor || TeamLeader && SupervisorCount == 0;
        }

        /// <summary>
        /// Lets a supervisor on a linked shift claim a docket created by someone else. It does
        /// nothing at all, without clearing Busy or showing a message, when
        /// CanTakeOverLinkedShiftDocket is false.
        /// </summary>
        public void TakeOverLinkedShiftDocket()
        {
            ClearMessage();
            if (Busy)
                return;
            if (CanTakeOverLinkedShiftDocket)
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    Busy = true;
                    // Sends the current docket id with the entity name, so the server knows which
                    // record type to take over.
                    var request = new LinkedItem { Id = ShiftDocketId, Entity = Entities.ShiftDocket.ToString() };
                    applicationContext.shiftController.TakeOverLinkedShiftDocket(request, (result, error) =>
                    {
                        if (!string.IsNullOrEmpty(error))
                        {
                            SetMessage(error, true);
                        }
                        else
                        {
                            if (result.IsSuccess)
                            {
                                var model = result.Model;
                                // A successful call can still refuse the take-over; in that case
                                // the model's error message is shown. On acceptance
                                // DocketCreatedByMe is set before recomputing the take-over flag,
                                // because that flag requires DocketCreatedByMe to be false; the
                                // order hides the button and enables editing through
                                // GetCanEditDocket's creator branch.
                                if (model.TakenOver)
                                {
                                    DocketCreatedByMe = true;
                                    SetCanTakeOverLinkedShiftDocket();
                                }
                                else
                                {
                                    SetMessage(model.ErrorMessage, true);
                                }
                            }
                            else
                            {
                                SetMessage(result.ScriptException.Message, true);
                            }
                        }
                        Busy = false;
                    });
                }
                else
                {
                    SetMessage("Network connection required.", true);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Puts every flag and collection into a known starting state so bindings never see null
        /// collections. Most assignments match the field defaults and raise nothing;
        /// ShowShiftDetails and PreventDocketBeforeShiftStart do change and raise their dependents.
        /// </summary>
        private void Initialize()
        {
            ShowShiftDetails = true;
            Supervisor = false;
            TeamLeader = false;
            HasApprovedDocket = false;
            // Starting as true keeps the add-docket button hidden until the first load says
            // otherwise.
            PreventDocketBeforeShiftStart = true;
            DocketPerEmployee = false;
            CanCreateDocket = false;
            CreateOwnDocket = false;
            SupervisorCount = 0;
            DocketCreatedByMe = false;
            LinkedShift = false;
            ShiftWithTeamDocketEmployees = false;
            ChecklistTemplates = new List<ChecklistTemplateItem>();
            TrafficControllerGroups = new ObservableRangeCollection<GroupViewModel<string, ShiftEmployeeViewModel>>();
            Vehicles = new ObservableRangeCollection<ShiftVehicleViewModel>();
            ArrowBoards = new ObservableRangeCollection<ShiftArrowBoardViewModel>();
            ShiftDocumentsSource = new List<ShiftDocumentItemModel>();
            ShiftDocuments = new ObservableRangeCollection<ShiftDocumentItemModel>();
            ShiftDocumentSearchText = string.Empty;
            ChecklistItems = new ObservableRangeCollection<ChecklistItemViewModel>();
            // Commands are registered last, after the collections they read exist.
            RegisterCommands();
        }

        /// <summary>
        /// Copies one server model into the view model. The order matters: ShiftViewModel is
        /// assigned before the employee loop reads ShiftDate, SiteStartDateTime before
        /// ShiftStarted, role flags and SupervisorCount before UpdateChecklists uses them, and all
        /// docket flags before SetCanTakeOverLinkedShiftDocket.
        /// </summary>
        private void Update(ShiftDetailsModel model)
        {
            var shiftModel = model.ShiftModel;
            var shiftViewModel = new ShiftViewModel();
            shiftViewModel.Update(shiftModel);
            // Assigning through the property raises one change for the whole shift instead of one
            // per field.
            ShiftViewModel = shiftViewModel;
            ShiftDocketId = model.ShiftDocketId;
            HasApprovedDocket = model.HasApprovedDocket;
            PreventDocketBeforeShiftStart = model.PreventDocketBeforeShiftStart;
            RestrictDocketEditToCreatedBy = model.RestrictDocketEditToCreatedBy;
            LinkedShift = model.LinkedShift;
            ShiftWithTeamDocketEmployees = model.ShiftWithTeamDocketEmployees;
            DocketPerEmployee = model.DocketPerEmployee;
            CanCreateDocket = model.CanCreateDocket;
            CreateOwnDocket = model.CreateOwnDocket;
            SiteStartDateTime = model.SiteStartDateTime;
            ChecklistTemplates = model.ChecklistTemplateItems;
            EnableShiftPermit = model.EnableShiftPermit;
            ShiftPermitName = model.ShiftPermitName;
            ShowSiteContactDetails = model.ShowSiteContactDetails;
            PermitActivatedDateTime = model.ShiftModel.PermitActivatedDateTime;
            PermitDeactivatedDateTime = model.ShiftModel.PermitDeactivatedDateTime;
            Supervisor = model.SupervisorShiftEmployee;
            TeamLeader = model.TeamLeaderShiftEmployee;
            DocketCreatedByMe = model.DocketCreatedByMe;
            DocketCreatedByEmployeeName = model.DocketCreatedByEmployeeName;
            DocketCreatedByLinkedSupervisor = model.DocketCreatedByLinkedSupervisor;
            // Reassigning through the setter makes the start-time dependents fire if the computed
            // value differs from what was last stored.
            ShiftStarted = GetShiftStarted();
            var employees = new List<ShiftEmployeeViewModel>();
            foreach (var shiftEmployeeModel in model.ShiftEmployees)
            {
                var shiftEmployeeViewModel = new ShiftEmployeeViewModel();
                shiftEmployeeViewModel.Update(shiftEmployeeModel);
                employees.Add(shiftEmployeeViewModel);
                // Only the current user's row fills the personal fields below. If no row matches,
                // those fields keep their previous values.
                if (shiftEmployeeModel.ShiftEmployeeID == shiftEmployeeId)
                {
                    var shiftDate = ShiftViewModel.ShiftDate.ToDateString();
                    SMSComments = shiftEmployeeModel.SMSComments;
                    // The site start date is shown only when it differs from the shift date.
                    // Example: shift date and site start date both formatted the same gives an
                    // empty text, so the view shows just the time.
                    SiteStartDateText = !string.IsNullOrEmpty(shiftEmployeeModel.SiteStartDate) && shiftEmployeeModel.SiteStartDate != shiftDate ? shiftEmployeeModel.SiteStartDate : string.Empty;
                    SiteStartTime = shiftEmployeeModel.StartSiteTimeText;
                    // Employees meeting at the site get no depot date or time. Otherwise the depot
                    // date follows the same rule as the site date: shown only when non-empty and
                    // different from the shift date.
                    DepotStartDateText = shiftEmployeeModel.MeetAtSite ? string.Empty : !string.IsNullOrEmpty(shiftEmployeeModel.DepotStartDate) && shiftEmployeeModel.DepotStartDate != shiftDate ? shiftEmployeeModel.DepotStartDate : string.Empty;
                    DepotStartTime = shiftEmployeeModel.MeetAtSite ? string.Empty : shiftEmployeeModel.StartDepotTimeText;
                    WorkType = shiftEmployeeModel.WorkType;
                    PersonalProtectionEquipments = shiftEmployeeModel.PersonalProtectionEquipments;
                }
            }
            var trafficControllerGroups = new List<GroupViewModel<string, ShiftEmployeeViewModel>>();
            // Each group is sorted by employee name. An employee flagged both supervisor and team
            // leader appears in both of the first two groups; the controller group holds only
            // employees with neither flag.
            var supervisors = employees.Where(se => se.Supervisor).OrderBy(se => se.EmployeeName);
            var teamLeaders = employees.Where(se => se.TeamLeader).OrderBy(se => se.EmployeeName);
            var trafficControllers = employees.Where(se => !se.Supervisor && !se.TeamLeader).OrderBy(se => se.EmployeeName);
            // SupervisorCount is set on every load, so a reload that drops all supervisors gives
            // team leaders their rights.
            SupervisorCount = supervisors.Count();
            if (supervisors.Any())
            {
                trafficControllerGroups.Add(new GroupViewModel<string, ShiftEmployeeViewModel>(GetShiftRoleDisplayName("Supervisor", true), supervisors));
            }
            if (teamLeaders.Any())
            {
                trafficControllerGroups.Add(new GroupViewModel<string, ShiftEmployeeViewModel>(GetShiftRoleDisplayName("TeamLeader", true), teamLeaders));
            }
            if (trafficControllers.Any())
            {
                trafficControllerGroups.Add(new GroupViewModel<string, ShiftEmployeeViewModel>(GetShiftRoleDisplayName("Controller", true), trafficControllers));
            }
            // Empty groups were skipped above, so the view never shows a header with no members.
            TrafficControllerGroups.ReplaceRange(trafficControllerGroups);
            var vehicles = new List<ShiftVehicleViewModel>();
            foreach (var shiftVehicleModel in model.ShiftVehicles)
            {
                var shiftVehicleViewModel = new ShiftVehicleViewModel();
                shiftVehicleViewModel.Update(shiftVehicleModel);
                vehicles.Add(shiftVehicleViewModel);
            }
            Vehicles.ReplaceRange(vehicles);
            var arrowBoards = new List<ShiftArrowBoardViewModel>();
            foreach (var shiftArrowBoardModel in model.ShiftArrowBoards)
            {
                var shiftArrowBoardViewModel = new ShiftArrowBoardViewModel();
                shiftArrowBoardViewModel.Update(shiftArrowBoardModel);
                arrowBoards.Add(shiftArrowBoardViewModel);
            }
            ArrowBoards.ReplaceRange(arrowBoards);
            // Checklists from the load are built here, after SupervisorCount is set, so their edit
            // rights use this load's supervisor count.
            UpdateChecklists(model.CheckListItems);
            ShowCreateChecklist = false;
            // Run last because it reads LinkedShift, Supervisor, ShiftDocketId and
            // DocketCreatedByMe, all set above.
            SetCanTakeOverLinkedShiftDocket();
        }

        /// <summary>
        /// Replaces the document list in place and resets the search text so the view starts
        /// unfiltered.
        /// </summary>
        private void UpdateShiftDocuments(List<ShiftDocumentItemModel> shiftDocuments)
        {
            ShiftDocumentSearchText = string.Empty;
            ShiftDocumentsSource = shiftDocuments;
            ShiftDocuments.ReplaceRange(shiftDocuments);
        }

        /// <summary>
        /// Rebuilds every checklist item. Each one receives the current supervisor-or-team-leader
        /// right and ReadOnly at build time; later changes to those flags do not reach existing
        /// items until the next rebuild.
        /// </summary>
        private void UpdateChecklists(List<ChecklistItemModel> models)
        {
            var checklistItems = new List<ChecklistItemViewModel>();
            foreach (var model in models)
            {
                var checklistItem = new ChecklistItemViewModel();
                checklistItem.Update(model, GetCanEditShiftChecklistAsSupervisorOrTeamleader(), ReadOnly);
                checklistItems.Add(checklistItem);
            }
            ChecklistItems.ReplaceRange(checklistItems);
            // Shows the missing-report guide when at least one checklist can load a
            // missing-checklist report; an empty list hides it.
            ShowMissingChecklistReportGuide = ChecklistItems.Any(c => c.CanLoadMissingChecklistReport);
        }

        /// <summary>
        /// A null start time counts as not started. Comparison uses the local clock: a start time
        /// five minutes ago gives true, five minutes ahead gives false.
        /// </summary>
        private bool GetShiftStarted()
        {
            return SiteStartDateTime != null && SiteStartDateTime <= DateTime.Now;
        }

        /// <summary>
        /// Creates a checklist for the selected template and announces the new checklist id through
        /// MessagingCenter. The checklist list is not reloaded here. With no valid template
        /// selected, an alert is shown instead and Busy is not touched.
        /// </summary>
        private async Task StartNewChecklist()
        {
            ClearMessage();
            if (Busy)
                return;
            if (CrossConnectivity.Current.IsConnected)
            {
                if (SelectedChecklistTemplate != null && SelectedChecklistTemplate.ChecklistTemplate.HasValue())
                {
                    Busy = true;
                    var templateId = SelectedChecklistTemplate.ChecklistTemplate.Id.Value;
                    // The matching entry in ChecklistTemplates supplies the title; if none
                    // matches, the title is sent as null and the request still goes out with the
                    // template id.
                    var selectedTemplate = ChecklistTemplates.FirstOrDefault(t => t.ChecklistTemplate.HasValue() && t.ChecklistTemplate.Id == templateId);
                    var request = new CreateChecklistRequest
                    {
                        ShiftId = shiftId,
                        DepotId = ShiftViewModel.DepotId,
                        ChecklistTemplateId = templateId,
                        ChecklistTemplateTitle = selectedTemplate?.ChecklistTemplate?.Name,
                        StartDateTime = DateTime.Now.ToDateString(Constants.DefaultDateTimeFormat)
                    };
                    applicationContext.checklistController.CreateShiftCheckList(request, (result, error) =>
                    {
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
                        var model = result.Model;
                        ShowCreateChecklist = false;
                        // The create panel is hidden before the message, so the screen is already
                        // closed when a subscriber reacts to the new checklist.
                        MessagingCenter.Send(this, MessageTypes.OnChecklistCreated.ToString(), model.ChecklistId.Value);
                    });
                }
                else
                {
                    // This alert is awaited, unlike the server calls, so the command finishes only
                    // after the user dismisses it.
                    await AlertService.Alert("Invalid Template", "Please select checklist template.", "Ok");
                }
            }
            else
            {
                SetMessage("Network connection required.", true);
            }
        }

        /// <summary>
        /// Reloads the shift's checklists by shift id and rebuilds them through UpdateChecklists,
        /// which also refreshes the missing-report guide.
        /// </summary>
        private void GetChecklists()
        {
            ClearMessage();
            if (Busy)
                return;
            if (CrossConnectivity.Current.IsConnected)
            {
                Busy = true;
                var request = new LinkedItem { Id = shiftId };
                applicationContext.shiftController.ChecklistItems(request, (result, error) =>
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        SetMessage(error, true);
                    }
                    else
                    {
                        if (result.IsSuccess)
                        {
                            UpdateChecklists(result.Model);
                        }
                        else
                        {
                            SetMessage(result.ScriptException.Message, true);
                        }
                    }
                    Busy = false;
                });
            }
            else
            {
                SetMessage("Network connection required.", true);
            }
        }

        /// <summary>
        /// Fetches the shift's documents and stores them with UpdateShiftDocuments.
        /// </summary>
        private void GetDocuments()
        {
            ClearMessage();
            if (Busy)
                return;
            if (CrossConnectivity.Current.IsConnected)
            {
                Busy = true;
                // The request carries the Shift object from the last loaded ShiftViewModel, so
                // opening this tab before the first load completes sends the blank instance's
                // value.
                var request = new ShiftDocumentsRequest { Shift = ShiftViewModel.Shift };
                applicationContext.shiftController.ShiftDocuments(request, (result, error) =>
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        SetMessage(error, true);
                    }
                    else
                    {
                        if (result.IsSuccess)
                        {
                            UpdateShiftDocuments(result.Model);
                        }
                        else
                        {
                            SetMessage(result.ScriptException.Message, true);
                        }
                    }
                    Busy = false;
                });
            }
            else
            {
                SetMessage("Network connection required.", true);
            }
        }

        /// <summary>
        /// Adding needs no existing docket and the Details tab. Rights then depend on the shift
        /// type. Example, not linked: TeamLeader true, SupervisorCount 1 and all three docket flags
        /// false gives false; set CreateOwnDocket true and it gives true.
        /// </summary>
        private bool GetCanAddDocket()
        {
            var canAddDocket = false;
            if (!HasDocket && ShowShiftDetails)
            {
                // On a linked shift only ShiftWithTeamDocketEmployees counts; supervisor and
                // team-leader rights play no part.
                if (LinkedShift)
                {
                    canAddDocket = ShiftWithTeamDocketEmployees;
                }
                else
                {
                    // Any one of these grants adding. The team-leader clause applies only while
                    // the shift has no supervisors.
                    canAddDocket = Supervisor || TeamLeader && SupervisorCount == 0 || DocketPerEmployee || CanCreateDocket || CreateOwnDocket;
                }
            }
            return canAddDocket;
        }

        /// <summary>
        /// Editing needs an existing docket and the Details tab. The branches are tried in order
        /// and the first that applies decides, so a restriction to the creator overrides every
        /// role, and a linked shift or linked-supervisor docket blocks role-based editing for
        /// anyone but the creator.
        /// </summary>
        private bool GetCanEditDocket()
        {
            var canEditDocket = false;
            if (HasDocket && ShowShiftDetails)
            {
                // Example: restriction on, user is a supervisor but not the creator, gives false;
                // the same user with the restriction off and no linked flags gives true through
                // the last branch.
                if (RestrictDocketEditToCreatedBy)
                {
                    canEditDocket = DocketCreatedByMe;
                }
                else if (DocketCreatedByMe)
                {
                    canEditDocket = true;
                }
                else if (DocketCreatedByLinkedSupervisor || LinkedShift)
                {
                    // Only reached when the user did not create the docket.
                    canEditDocket = false;
                }
                else
                {
                    canEditDocket = Supervisor || TeamLeader && SupervisorCount == 0;
                }
            }
            return canEditDocket;
        }

        /// <summary>
        /// Take-over is offered to a supervisor on a linked shift when a docket exists that someone
        /// else created. Any other combination clears it.
        /// </summary>
        private void SetCanTakeOverLinkedShiftDocket()
        {
            if (LinkedShift && Supervisor && HasDocket && !DocketCreatedByMe)
            {
                CanTakeOverLinkedShiftDocket = true;
            }
            else
            {
                CanTakeOverLinkedShiftDocket = false;
            }
        }

        /// <summary>
        /// Gets a local copy of a shift document and passes its path to callback, or an empty
        /// string on failure. Each branch here ends by clearing Busy and calling callback once.
        /// Busy is set without checking it first.
        /// </summary>
        private void DownloadShiftDocument(string documentUrl, Action<string> callback)
        {
            Busy = true;
            // The cache file is named only after the last part of the URL, so two documents with
            // the same file name share one cached copy. It is opened only while offline; online
            // the requested document is downloaded again.
            var fileName = Path.GetFileName(documentUrl);
            var filePath = Path.Combine(FileSystem.CacheDirectory, fileName);
            if (File.Exists(filePath) && !CrossConnectivity.Current.IsConnected)
            {
                Busy = false;
                callback(filePath);
            }
            else
            {
                // The URL must match an item in the currently displayed ShiftDocuments; the
                // document record, not the URL, is what the server request uses.
                var shiftDocument = ShiftDocuments.FirstOrDefault(d => d.DocumentUrl == documentUrl);
                if (shiftDocument != null)
                {
                    var downloadedFilePath = string.Empty;
                    var request = new DownloadDocumentRequest { DocumentRecord = shiftDocument.Document };
                    applicationContext.shiftController.DownloadShiftDocument(request, (result, error) =>
                    {
                        if (!string.IsNullOrEmpty(error))
                        {
                            SetMessage(error, true);
                        }
                        else
                        {
                            if (result.IsSuccess)
                            {
                                if (result.Model != null)
                                {
                                    try
                                    {
                                        // If the write fails, downloadedFilePath stays empty, so the
                                        // callback does not try to open a partial file.
                                        File.WriteAllBytes(filePath, result.Model);
                                        downloadedFilePath = filePath;
                                    }
                                    catch (Exception ex)
                                    {
                                        SetMessage("Failed to save file. " + ex.Message, true);
                                    }
                                }
                                else
                                {
                                    SetMessage("Invalid document. Document does not exist.", true);
                                }
                            }
                            else
                            {
                                SetMessage(result.ScriptException.Message, true);
                            }
                        }
                        Busy = false;
                        // Called after Busy is cleared, with the path only if the file was
                        // written, so the commands open nothing when any step failed.
                        callback(downloadedFilePath);
                    });
                }
                else
                {
                    // A URL with no matching document still calls callback with an empty string so
                    // the caller's continuation runs and opens nothing.
                    SetMessage("Invalid document.", true);
                    Busy = false;
                    callback(string.Empty);
                }
            }
        }

        /// <summary>
        /// Same cache-or-download scheme as DownloadShiftDocument, keyed by the report URL's file
        /// name, but the server record comes from the passed checklist instead of a lookup in
        /// ShiftDocuments.
        /// </summary>
        private void DownloadChecklistDocument(LinkedItem checklist, string documentUrl, Action<string> callback)
        {
            Busy = true;
            var fileName = Path.GetFileName(documentUrl);
            var filePath = Path.Combine(FileSystem.CacheDirectory, fileName);
            if (File.Exists(filePath) && !CrossConnectivity.Current.IsConnected)
            {
                Busy = false;
                callback(filePath);
            }
            else
            {
                var downloadedFilePath = string.Empty;
                // The checklist's linked item is sent as the document record through the shift
                // controller's download call.
                var request = new DownloadDocumentRequest { DocumentRecord = checklist };
                applicationContext.shiftController.DownloadShiftDocument(request, (result, error) =>
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        SetMessage(error, true);
                    }
                    else
                    {
                        if (result.IsSuccess)
                        {
                            if (result.Model != null)
                            {
                                try
                                {
                                    File.WriteAllBytes(filePath, result.Model);
                                    downloadedFilePath = filePath;
                                }
                                catch (Exception ex)
                                {
                                    SetMessage("Failed to save file. " + ex.Message, true);
                                }
                            }
                            else
                            {
                                SetMessage("Invalid document. Document does not exist.", true);
                            }
                        }
                        else
                        {
                            SetMessage(result.ScriptException.Message, true);
                        }
                    }
                    Busy = false;
                    callback(downloadedFilePath);
                });
            }
        }

        /// <summary>
        /// Builds every command once. The six tab commands do the same thing; each passes its
        /// string parameter to ActivateTab, so the parameter must be one of the tab names it
        /// matches.
        /// </summary>
        private void RegisterCommands()
        {
            ShowShiftDetailsCommand = new Command<string>((tab) => ActivateTab(tab));
            TCDetailsCommand = new Command<string>((tab) => ActivateTab(tab));
            VehicleDetailsCommand = new Command<string>((tab) => ActivateTab(tab));
            ArrowboardDetailsCommand = new Command<string>((tab) => ActivateTab(tab));
            DocumentDetailsCommand = new Command<string>((tab) => ActivateTab(tab));
            ChecklistDetailsCommand = new Command<string>((tab) => ActivateTab(tab));

            MakeCallCommand = new Command<string>((phoneNumber) =>
            {
                ClearMessage();
                try
                {
                    // The call goes through the platform's call provider. Every failure shows the
                    // same message.
                    DependencyService.Get<ICallProvider>().MakeCall(phoneNumber);
                }
                catch
                {
                    SetMessage("Unable to make call. Invalid number.", true);
                }
            });

            AddChecklistCommand = new Command(() => ShowCreateChecklist = true);

            // Expects the string "true" or "false", matched case-insensitively by bool.TryParse.
            // "true" starts the checklist, "false" closes the create panel, and anything else is
            // ignored.
            StartChecklistCommand = new Command<string>(async (start) =>
                {
                    if (bool.TryParse(start, out bool startInspection))
                    {
                        if (startInspection)
                        {
                            await StartNewChecklist();
                        }
                        else
                        {
                            ShowCreateChecklist = false;
                        }
                    }
                });

            // HasMapAddress guards the latitude and longitude .Value reads; the location name is
            // passed as the map label.
            LoadMapCommand = new Command(async () =>
            {
                if (ShiftViewModel.HasMapAddress)
                {
                    await Map.OpenAsync(new Location { Latitude = Convert.ToDouble(ShiftViewModel.Latitude.Value), Longitude = Convert.ToDouble(ShiftViewModel.Longitude.Value) }, new MapLaunchOptions { Name = ShiftViewModel.Location });
                }
            });

            // Downloads or reuses the cached document, then opens it with the base OpenDocument
            // helper. An empty URL does nothing.
            LoadShiftDocumentCommand = new Command<string>((documentUrl) =>
            {
                ClearMessage();
                if (!string.IsNullOrEmpty(documentUrl))
                {
                    DownloadShiftDocument(documentUrl, async (filePath) =>
                    {
                        if (!string.IsNullOrEmpty(filePath))
                        {
                            await OpenDocument(filePath);
                        }
                    });
                }
            });

            // Same download path as LoadShiftDocumentCommand; only the final step differs, using
            // OpenDocumentInApp.
            OpenShiftDocumentInAppCommand = new Command<string>((documentUrl) =>
            {
                ClearMessage();
                if (!string.IsNullOrEmpty(documentUrl))
                {
                    DownloadShiftDocument(documentUrl, async (filePath) =>
                    {
                        if (!string.IsNullOrEmpty(filePath))
                        {
                            await OpenDocumentInApp(filePath);
                        }
                    });
                }
            });

            // Only checklists that report CanDownloadChecklistReport are downloaded; an unknown id
            // or a checklist without a report does nothing and shows no message.
            ViewChecklistReportCommand = new Command<int>((checklistId) =>
            {
                ClearMessage();
                var checklist = ChecklistItems.SingleOrDefault(c => c.ChecklistId == checklistId);
                if (checklist != null && checklist.CanDownloadChecklistReport)
                {
                    DownloadChecklistDocument(checklist.Checklist, checklist.ChecklistReportURL, async (filePath) =>
                    {
                        if (!string.IsNullOrEmpty(filePath))
                        {
                            await OpenDocument(filePath);
                        }
                    });
                }
            });

            // Same lookup and download as ViewChecklistReportCommand, ending with
            // OpenDocumentInApp instead of OpenDocument.
            OpenChecklistReportInAppCommand = new Command<int>((checklistId) =>
            {
                ClearMessage();
                var checklist = ChecklistItems.SingleOrDefault(c => c.ChecklistId == checklistId);
                if (checklist != null && checklist.CanDownloadChecklistReport)
                {
                    DownloadChecklistDocument(checklist.Checklist, checklist.ChecklistReportURL, async (filePath) =>
                    {
                        if (!string.IsNullOrEmpty(filePath))
                        {
                            await OpenDocumentInApp(filePath);
                        }
                    });
                }
            });
        }

        #endregion
    }
}
