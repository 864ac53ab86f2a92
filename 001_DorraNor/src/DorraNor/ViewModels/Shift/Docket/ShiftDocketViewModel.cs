/*
 * Loads one shift docket from the shift controller, copies it into bindable properties and child
 * row view models for employees, vehicles, arrow boards and after-cares, and sends edits back
 * through GetData. Loading runs through SetShiftDocket or GetShiftDocket into Update. Saving runs
 * through SaveShiftDocket, and approval is a save with extra checklist checks that ends in a
 * LoadDocketApproval message. Sign-off is a separate path in SignOffDocket: it validates the
 * approval fields, reads the signature through the GetSignature delegate and posts an approval
 * request with the device location. Each network call checks Busy first and returns if it is set,
 * and the Updating flag holds back recalculation of the sign-off required rules while Update is
 * still copying settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers;
using Plugin.Connectivity;
using RennoNia.Models;
using RennoNia.Models.Enums;
using RennoNia.Models.Extensions;
using RennoNia.Models.Shift.Docket;
using DorraNor.ApplicationModule;
using DorraNor.Models;
using DorraNor.Services;
using DorraNor.Validations;
using Xamarin.Forms;

namespace DorraNor.ViewModels.Shift.Docket
{
    /// <summary>
    /// Employee, arrow board and after-care rows are built with this instance passed to their
    /// constructors, while vehicle rows are built without it. CopyWorkTimes, RemoveAfterCare and
    /// AddToAfterCare are the public entry points that take or build those rows.
    /// </summary>
    public class ShiftDocketViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for SupervisorNotAvailable and VerbalApproval; both setters also
        /// recompute the sign-off required rules.
        /// </summary>
        private bool supervisorNotAvailable;
        private bool verbalApproval;
        /// <summary>
        /// Assigned from outside this class and awaited in ValidateDocketApproval and again in
        /// SignOffDocket; a null result counts as no signature. It must be set before signing off
        /// with a supervisor present and no verbal approval, because both call sites invoke it
        /// directly.
        /// </summary>
        public Func<Task<byte[]>> GetSignature;
        /// <summary>
        /// Created in the constructor; its shiftController serves the get, save and approve calls
        /// below.
        /// </summary>
        private readonly ApplicationContext applicationContext;
        /// <summary>
        /// Set by SetShiftDocket and overwritten from the model in Update; GetShiftDocket, GetData
        /// and SignOffDocket all send this id.
        /// </summary>
        public int shiftDocketId;

        private bool readOnly;

        /// <summary>
        /// Every bindable setter here follows one pattern: it returns early when the value is
        /// unchanged, and otherwise stores the value and raises PropertyChanged. Repeated
        /// assignments, such as the ones Update makes on each reload, therefore don't refresh
        /// bindings for unchanged values.
        /// </summary>
        public bool ReadOnly
        {
            get => this.readOnly;
            set
            {
                if (this.readOnly == value)
                {
                    return;
                }

                this.readOnly = value;
                this.OnPropertyChanged(nameof(this.ReadOnly));
            }
        }

        private string shiftDate;

        public string ShiftDate
        {
            get => this.shiftDate;
            set
            {
                if (string.Equals(this.shiftDate, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.shiftDate = value;
                // ShiftDateType is computed from ShiftDate, so it is notified as well; without
                // this the combined header would keep showing the old date.
                this.OnPropertyChanged(nameof(this.ShiftDateType));
                this.OnPropertyChanged(nameof(this.ShiftDate));
            }
        }

        private string shiftType;

        public string ShiftType
        {
            get => this.shiftType;
            set
            {
                if (string.Equals(this.shiftType, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.shiftType = value;
                // ShiftDateType also depends on the shift type, so it is notified here for the
                // same reason.
                this.OnPropertyChanged(nameof(this.ShiftDateType));
                this.OnPropertyChanged(nameof(this.ShiftType));
            }
        }

        /// <summary>
        /// Built on every read with no backing field; for example, a date and the type "Night" give
        /// the formatted date followed by " - Night". GetDisplayDate decides the date format.
        /// </summary>
        public string ShiftDateType => $"{this.ShiftDate.GetDisplayDate()} - {this.ShiftType}";

        private string client;

        public string Client
        {
            get => this.client;
            set
            {
                if (string.Equals(this.client, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.client = value;
                // ClientLocation is derived from Client, so its binding has to be told about the
                // change too.
                this.OnPropertyChanged(nameof(this.ClientLocation));
                this.OnPropertyChanged(nameof(this.Client));
            }
        }

        private string location;

        public string Location
        {
            get => this.location;
            set
            {
                if (string.Equals(this.location, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.location = value;
                this.OnPropertyChanged(nameof(this.ClientLocation));
                this.OnPropertyChanged(nameof(this.Location));
            }
        }

        /// <summary>
        /// Recomputed on each read; for example, Client "C1" and Location "Yard 2" give "C1 - Yard
        /// 2". A null part shows as empty text because string interpolation renders null as empty.
        /// </summary>
        public string ClientLocation => $"{this.Client} - {this.Location}";

        private string siteForeman;

        public string SiteForeman
        {
            get => this.siteForeman;
            set
            {
                if (string.Equals(this.siteForeman, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.siteForeman = value;
                this.OnPropertyChanged(nameof(this.SiteForeman));
            }
        }

        private string docketNumber;

        public string DocketNumber
        {
            get => this.docketNumber;
            set
            {
                if (string.Equals(this.docketNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.docketNumber = value;
                this.OnPropertyChanged(nameof(this.DocketNumber));
            }
        }

        private string contactEmail;

        public string ContactEmail
        {
            get => this.contactEmail;
            set
            {
                if (string.Equals(this.contactEmail, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.contactEmail = value;
                this.OnPropertyChanged(nameof(this.ContactEmail));
            }
        }

        private Validatable<string> supervisorEmail;

        /// <summary>
        /// Initialize creates this instance with an e-mail rule and adds it to Validatables. Update
        /// and SignOffDocket only read or write its Value, so the registered instance stays in use;
        /// an instance assigned later through this setter would not be in Validatables.
        /// </summary>
        public Validatable<string> SupervisorEmail
        {
            get => this.supervisorEmail;
            set
            {
                if (Equals(this.supervisorEmail, value))
                {
                    return;
                }

                this.supervisorEmail = value;
                this.OnPropertyChanged(nameof(this.SupervisorEmail));
            }
        }

        private string purchaseOrderNumber;

        public string PurchaseOrderNumber
        {
            get => this.purchaseOrderNumber;
            set
            {
                if (string.Equals(this.purchaseOrderNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.purchaseOrderNumber = value;
                this.OnPropertyChanged(nameof(this.PurchaseOrderNumber));
            }
        }

        private string comment;

        public string Comment
        {
            get => this.comment;
            set
            {
                if (string.Equals(this.comment, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.comment = value;
                this.OnPropertyChanged(nameof(this.Comment));
            }
        }

        /// <summary>
        /// Plain auto property with no change notification; Update copies it from the model and
        /// Validate reads it only when approving.
        /// </summary>
        public bool HasIncompleteChecklists { get; set; }

        /// <summary>
        /// Copied from the model in Update; this class doesn't read it.
        /// </summary>
        public bool DocketStartNotEarlierThanSchedule { get; set; }

        private bool showAppDocketNumberEntry;

        /// <summary>
        /// Copied from the model in Update; the setter only raises a change when the flag actually
        /// flips.
        /// </summary>
        public bool ShowAppDocketNumberEntry
        {
            get => this.showAppDocketNumberEntry;
            set
            {
                if (this.showAppDocketNumberEntry == value)
                {
                    return;
                }

                this.showAppDocketNumberEntry = value;
                this.OnPropertyChanged(nameof(this.ShowAppDocketNumberEntry));
            }
        }
        /// <summary>
        /// Names of checklist templates still required; Validate lists them in the approval alert.
        /// </summary>
        public List<string> MissingRequiredChecklists { get; set; }

        /// <summary>
        /// Missing driver checklists, each tied to a DriverShiftEmployeeId; Validate leaves out the
        /// ones whose driver row is marked NoShow.
        /// </summary>
        public List<DriverChecklistItem> MissingRequiredDriverChecklists { get; set; }

        /// <summary>
        /// Shown as the alert title and in the message when a permit deactivation is pending;
        /// Validate falls back to "permit" when it is empty.
        /// </summary>
        public string ShiftPermitName { get; set; }

        /// <summary>
        /// When true, approval stops at the permit alert, before any checklist check is reached.
        /// </summary>
        public bool ShiftPermitDeactivationPending { get; set; }

        private Validatable<string> approvedBy;

        /// <summary>
        /// Single approver name; it is required only when a supervisor is available and
        /// DocketApprovalNameRequired is off. Update also writes the stored approver here.
        /// </summary>
        public Validatable<string> ApprovedBy
        {
            get => this.approvedBy;
            set
            {
                if (Equals(this.approvedBy, value))
                {
                    return;
                }

                this.approvedBy = value;
                this.OnPropertyChanged(nameof(this.ApprovedBy));
            }
        }

        private Validatable<string> approvedByFirstName;

        /// <summary>
        /// Used together with ApprovedByLastName instead of ApprovedBy when
        /// DocketApprovalNameRequired is on; SignOffDocket joins the two names with a space.
        /// </summary>
        public Validatable<string> ApprovedByFirstName
        {
            get => this.approvedByFirstName;
            set
            {
                if (Equals(this.approvedByFirstName, value))
                {
                    return;
                }

                this.approvedByFirstName = value;
                this.OnPropertyChanged(nameof(this.ApprovedByFirstName));
            }
        }

        private Validatable<string> approvedByLastName;

        public Validatable<string> ApprovedByLastName
        {
            get => this.approvedByLastName;
            set
            {
                if (Equals(this.approvedByLastName, value))
                {
                    return;
                }

                this.approvedByLastName = value;
                this.OnPropertyChanged(nameof(this.ApprovedByLastName));
            }
        }

        private string approvedDateTimeText;

        /// <summary>
        /// Starts as the placeholder text set in Initialize. Update replaces it only when the model
        /// has an ApprovedDate, and a successful sign-off sets it from the local time captured
        /// before the request.
        /// </summary>
        public string ApprovedDateTimeText
        {
            get => this.approvedDateTimeText;
            set
            {
                if (string.Equals(this.approvedDateTimeText, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.approvedDateTimeText = value;
                this.OnPropertyChanged(nameof(this.ApprovedDateTimeText));
            }
        }

        private bool approved;

        /// <summary>
        /// Update copies this from the model, and the approval callback sets it to true once the
        /// server accepts the sign-off.
        /// </summary>
        public bool Approved
        {
            get => this.approved;
            set
            {
                if (this.approved == value)
                {
                    return;
                }

                this.approved = value;
                this.OnPropertyChanged(nameof(this.Approved));
            }
        }

        /// <summary>
        /// Chooses between two sign-off paths: an approver name with a signature or verbal
        /// approval, or an approval code with a reason when no supervisor is available.
        /// </summary>
        public bool SupervisorNotAvailable
        {
            get => this.supervisorNotAvailable;
            set
            {
                if (this.supervisorNotAvailable == value)
                {
                    return;
                }

                this.supervisorNotAvailable = value;
                this.OnPropertyChanged(nameof(this.SupervisorNotAvailable));

                // Runs on every real change so the required rules follow the switch. During Update
                // the call does nothing, because Updating is still true.
                this.SetDocketSignoffValidations();
            }
        }

        private byte? rating;

        /// <summary>
        /// Null until a rating is given; SignOffDocket sends it only when ShiftDocketRating is on
        /// and a supervisor is available.
        /// </summary>
        public byte? Rating
        {
            get => this.rating;
            set
            {
                if (Nullable.Equals(this.rating, value))
                {
                    return;
                }

                this.rating = value;
                this.OnPropertyChanged(nameof(this.Rating));
            }
        }

        private string ratingComments;

        public string RatingComments
        {
            get => this.ratingComments;
            set
            {
                if (string.Equals(this.ratingComments, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.ratingComments = value;
                this.OnPropertyChanged(nameof(this.RatingComments));
            }
        }

        /// <summary>
        /// Copied from the model in Update and returned unchanged by GetData. A save the server
        /// rejects as a concurrency conflict is reported through the DocketConcurrencyError
        /// message.
        /// </summary>
        public byte[] RowVersion { get; set; }

        private Validatable<string> approvalCode;

        /// <summary>
        /// Required only when no supervisor is available and DocketSupervisorNotAvailableReasonCode
        /// is on; it is then sent in place of a name and signature.
        /// </summary>
        public Validatable<string> ApprovalCode
        {
            get => this.approvalCode;
            set
            {
                if (Equals(this.approvalCode, value))
                {
                    return;
                }

                this.approvalCode = value;
                this.OnPropertyChanged(nameof(this.ApprovalCode));
            }
        }

        private Validatable<string> notAvailableReason;

        public Validatable<string> NotAvailableReason
        {
            get => this.notAvailableReason;
            set
            {
                if (Equals(this.notAvailableReason, value))
                {
                    return;
                }

                this.notAvailableReason = value;
                this.OnPropertyChanged(nameof(this.NotAvailableReason));
            }
        }

        /// <summary>
        /// When true, SignatureNotAvailableReason is sent instead of signature bytes, and
        /// ValidateDocketApproval skips the signature check.
        /// </summary>
        public bool VerbalApproval
        {
            get => this.verbalApproval;
            set
            {
                if (this.verbalApproval == value)
                {
                    return;
                }

                this.verbalApproval = value;
                this.OnPropertyChanged(nameof(this.VerbalApproval));
                // Recomputes the required rules so SignatureNotAvailableReason becomes required,
                // or stops being required, as the choice changes.
                this.SetDocketSignoffValidations();
            }
        }

        private Validatable<string> signatureNotAvailableReason;

        /// <summary>
        /// Required only when a supervisor is available, verbal approval is allowed by
        /// DocketSupervisorVerbalApproval and VerbalApproval is chosen.
        /// </summary>
        public Validatable<string> SignatureNotAvailableReason
        {
            get => this.signatureNotAvailableReason;
            set
            {
                if (Equals(this.signatureNotAvailableReason, value))
                {
                    return;
                }

                this.signatureNotAvailableReason = value;
                this.OnPropertyChanged(nameof(this.SignatureNotAvailableReason));
            }
        }

        private bool breakStartRequired;

        /// <summary>
        /// Break settings copied from the model in Update; this class only stores them and raises
        /// change notifications.
        /// </summary>
        public bool BreakStartRequired
        {
            get => this.breakStartRequired;
            set
            {
                if (this.breakStartRequired == value)
                {
                    return;
                }

                this.breakStartRequired = value;
                this.OnPropertyChanged(nameof(this.BreakStartRequired));
            }
        }
        private bool breakStartCopyDown;

        public bool BreakStartCopyDown
        {
            get => this.breakStartCopyDown;
            set
            {
                if (this.breakStartCopyDown == value)
                {
                    return;
                }

                this.breakStartCopyDown = value;
                this.OnPropertyChanged(nameof(this.BreakStartCopyDown));
            }
        }

        private bool breakMinsCopyDown;

        public bool BreakMinsCopyDown
        {
            get => this.breakMinsCopyDown;
            set
            {
                if (this.breakMinsCopyDown == value)
                {
                    return;
                }

                this.breakMinsCopyDown = value;
                this.OnPropertyChanged(nameof(this.BreakMinsCopyDown));
            }
        }

        private ObservableRangeCollection<ShiftDocketEmployeeViewModel> employees;

        /// <summary>
        /// Initialize creates this collection once, and Update refills it with a single
        /// ReplaceRange call, so bindings to the instance stay attached.
        /// </summary>
        public ObservableRangeCollection<ShiftDocketEmployeeViewModel> Employees
        {
            get => this.employees;
            set
            {
                if (Equals(this.employees, value))
                {
                    return;
                }

                this.employees = value;
                this.OnPropertyChanged(nameof(this.Employees));
            }
        }

        private ObservableRangeCollection<ShiftDocketVehicleViewModel> vehicles;

        /// <summary>
        /// Vehicle rows; Update also builds the ShiftDocketVehicleItems pick list from the same
        /// model data.
        /// </summary>
        public ObservableRangeCollection<ShiftDocketVehicleViewModel> Vehicles
        {
            get => this.vehicles;
            set
            {
                if (Equals(this.vehicles, value))
                {
                    return;
                }

                this.vehicles = value;
                this.OnPropertyChanged(nameof(this.Vehicles));
            }
        }

        private ObservableRangeCollection<ShiftDocketArrowBoardViewModel> arrowBoards;

        /// <summary>
        /// Arrow board rows. RefreshAfterCares sets, for each board, whether it can still be added
        /// to an after-care.
        /// </summary>
        public ObservableRangeCollection<ShiftDocketArrowBoardViewModel> ArrowBoards
        {
            get => this.arrowBoards;
            set
            {
                if (Equals(this.arrowBoards, value))
                {
                    return;
                }

                this.arrowBoards = value;
                this.OnPropertyChanged(nameof(this.ArrowBoards));
            }
        }

        private ObservableRangeCollection<ShiftDocketAfterCareViewModel> afterCares;

        /// <summary>
        /// Holds every after-care row, including rows flagged Deleted, and GetData sends them all.
        /// Its CollectionChanged event drives RefreshAfterCares between OnLoad and OnUnload.
        /// </summary>
        public ObservableRangeCollection<ShiftDocketAfterCareViewModel> AfterCares
        {
            get => this.afterCares;
            set
            {
                if (Equals(this.afterCares, value))
                {
                    return;
                }

                this.afterCares = value;
                this.OnPropertyChanged(nameof(this.AfterCares));
            }
        }

        private ObservableRangeCollection<ShiftDocketAfterCareViewModel> visibleAfterCares;

        /// <summary>
        /// Filtered copy of AfterCares without Deleted rows, rebuilt by RefreshAfterCares; Validate
        /// checks only these rows.
        /// </summary>
        public ObservableRangeCollection<ShiftDocketAfterCareViewModel> VisibleAfterCares
        {
            get => this.visibleAfterCares;
            set
            {
                if (Equals(this.visibleAfterCares, value))
                {
                    return;
                }

                this.visibleAfterCares = value;
                this.OnPropertyChanged(nameof(this.VisibleAfterCares));
            }
        }

        private bool showShiftDocketDetails;

        /// <summary>
        /// One of six tab flags. ActivateTab clears them all and sets at most one, and Initialize
        /// starts with this details tab shown.
        /// </summary>
        public bool ShowShiftDocketDetails
        {
            get => this.showShiftDocketDetails;
            set
            {
                if (this.showShiftDocketDetails == value)
                {
                    return;
                }

                this.showShiftDocketDetails = value;
                this.OnPropertyChanged(nameof(this.ShowShiftDocketDetails));
            }
        }

        private bool showEmployees;

        public bool ShowEmployees
        {
            get => this.showEmployees;
            set
            {
                if (this.showEmployees == value)
                {
                    return;
                }

                this.showEmployees = value;
                this.OnPropertyChanged(nameof(this.ShowEmployees));
            }
        }

        private bool showVehicles;

        public bool ShowVehicles
        {
            get => this.showVehicles;
            set
            {
                if (this.showVehicles == value)
                {
                    return;
                }

                this.showVehicles = value;
                this.OnPropertyChanged(nameof(this.ShowVehicles));
            }
        }

        private bool showArrowBoards;

        public bool ShowArrowBoards
        {
            get => this.showArrowBoards;
            set
            {
                if (this.showArrowBoards == value)
                {
                    return;
                }

                this.showArrowBoards = value;
                this.OnPropertyChanged(nameof(this.ShowArrowBoards));
            }
        }

        private bool showAfterCares;

        public bool ShowAfterCares
        {
            get => this.showAfterCares;
            set
            {
                if (this.showAfterCares == value)
                {
                    return;
                }

                this.showAfterCares = value;
                this.OnPropertyChanged(nameof(this.ShowAfterCares));
            }
        }

        private bool showSignOff;

        public bool ShowSignOff
        {
            get => this.showSignOff;
            set
            {
                if (this.showSignOff == value)
                {
                    return;
                }

                this.showSignOff = value;
                this.OnPropertyChanged(nameof(this.ShowSignOff));
            }
        }

        private bool shiftDocketRating;

        /// <summary>
        /// Setting that turns the rating on; when it is off, SignOffDocket leaves Rating and
        /// RatingComments out of the request.
        /// </summary>
        public bool ShiftDocketRating
        {
            get => this.shiftDocketRating;
            set
            {
                if (this.shiftDocketRating == value)
                {
                    return;
                }

                this.shiftDocketRating = value;
                this.OnPropertyChanged(nameof(this.ShiftDocketRating));
            }
        }

        private string shiftDocketRatingQuestion;

        public string ShiftDocketRatingQuestion
        {
            get => this.shiftDocketRatingQuestion;
            set
            {
                if (string.Equals(this.shiftDocketRatingQuestion, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.shiftDocketRatingQuestion = value;
                this.OnPropertyChanged(nameof(this.ShiftDocketRatingQuestion));
            }
        }

        private string shiftDocketRatingAdditionalText;

        public string ShiftDocketRatingAdditionalText
        {
            get => this.shiftDocketRatingAdditionalText;
            set
            {
                if (string.Equals(this.shiftDocketRatingAdditionalText, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.shiftDocketRatingAdditionalText = value;
                this.OnPropertyChanged(nameof(this.ShiftDocketRatingAdditionalText));
            }
        }

        private byte shiftDocketMaxRating;

        /// <summary>
        /// Highest rating value from the model settings; Update copies it and this class doesn't
        /// check Rating against it.
        /// </summary>
        public byte ShiftDocketMaxRating
        {
            get => this.shiftDocketMaxRating;
            set
            {
                if (this.shiftDocketMaxRating == value)
                {
                    return;
                }

                this.shiftDocketMaxRating = value;
                this.OnPropertyChanged(nameof(this.ShiftDocketMaxRating));
            }
        }

        private bool docketApprovalNameRequired = false;

        /// <summary>
        /// Selects first and last name fields instead of the single ApprovedBy field, both in the
        /// required rules and in the ApprovedBy value of the request.
        /// </summary>
        public bool DocketApprovalNameRequired
        {
            get => this.docketApprovalNameRequired;
            set
            {
                if (this.docketApprovalNameRequired == value)
                {
                    return;
                }

                this.docketApprovalNameRequired = value;
                this.OnPropertyChanged(nameof(this.DocketApprovalNameRequired));
            }
        }

        private bool docketSupervisorNotAvailableReasonCode = false;

        /// <summary>
        /// When on, and no supervisor is available, ApprovalCode and NotAvailableReason become
        /// required.
        /// </summary>
        public bool DocketSupervisorNotAvailableReasonCode
        {
            get => this.docketSupervisorNotAvailableReasonCode;
            set
            {
                if (this.docketSupervisorNotAvailableReasonCode == value)
                {
                    return;
                }

                this.docketSupervisorNotAvailableReasonCode = value;
                this.OnPropertyChanged(nameof(this.DocketSupervisorNotAvailableReasonCode));
            }
        }

        private bool docketSupervisorVerbalApproval = false;

        /// <summary>
        /// Allows verbal approval; without it, SignatureNotAvailableReason is never made required.
        /// </summary>
        public bool DocketSupervisorVerbalApproval
        {
            get => this.docketSupervisorVerbalApproval;
            set
            {
                if (this.docketSupervisorVerbalApproval == value)
                {
                    return;
                }

                this.docketSupervisorVerbalApproval = value;
                this.OnPropertyChanged(nameof(this.DocketSupervisorVerbalApproval));
            }
        }

        private bool appDocketStartDateLocked = false;

        /// <summary>
        /// Settings copied from the model in Update; this class only stores them for binding.
        /// </summary>
        public bool AppDocketStartDateLocked
        {
            get => this.appDocketStartDateLocked;
            set
            {
                if (this.appDocketStartDateLocked == value)
                {
                    return;
                }

                this.appDocketStartDateLocked = value;
                this.OnPropertyChanged(nameof(this.AppDocketStartDateLocked));
            }
        }

        private bool appShowScheduledStart = false;

        public bool AppShowScheduledStart
        {
            get => this.appShowScheduledStart;
            set
            {
                if (this.appShowScheduledStart == value)
                {
                    return;
                }

                this.appShowScheduledStart = value;
                this.OnPropertyChanged(nameof(this.AppShowScheduledStart));
            }
        }

        private bool appAllowWorkTypeEdit;

        public bool AppAllowWorkTypeEdit
        {
            get => this.appAllowWorkTypeEdit;
            set
            {
                if (this.appAllowWorkTypeEdit == value)
                {
                    return;
                }

                this.appAllowWorkTypeEdit = value;
                this.OnPropertyChanged(nameof(this.AppAllowWorkTypeEdit));
            }
        }

        private byte appDocketMinuteStep;

        public byte AppDocketMinuteStep
        {
            get => this.appDocketMinuteStep;
            set
            {
                if (this.appDocketMinuteStep == value)
                {
                    return;
                }

                this.appDocketMinuteStep = value;
                this.OnPropertyChanged(nameof(this.AppDocketMinuteStep));
            }
        }

        private bool validSignature = true;

        /// <summary>
        /// Starts true; ValidateDocketApproval sets it to false when GetSignature returns null
        /// while a signature is needed.
        /// </summary>
        public bool ValidSignature
        {
            get => this.validSignature;
            set
            {
                if (this.validSignature == value)
                {
                    return;
                }

                this.validSignature = value;
                this.OnPropertyChanged(nameof(this.ValidSignature));
            }
        }

        private bool docketCreatedByChanged;

        /// <summary>
        /// Set from a save response that was not saved; it is copied from the server and not
        /// derived here.
        /// </summary>
        public bool DocketCreatedByChanged
        {
            get => this.docketCreatedByChanged;
            set
            {
                if (this.docketCreatedByChanged == value)
                {
                    return;
                }

                this.docketCreatedByChanged = value;
                this.OnPropertyChanged(nameof(this.DocketCreatedByChanged));
            }
        }

        /// <summary>
        /// True only while Update runs; SetDocketSignoffValidations skips all work while it is set.
        /// </summary>
        public bool Updating { get; set; }

        private List<PhraseItemModel> workTypes;

        /// <summary>
        /// Pick lists copied from the model in Update; Initialize seeds them as empty lists so
        /// bindings never see null before the first load.
        /// </summary>
        public List<PhraseItemModel> WorkTypes
        {
            get => this.workTypes;
            set
            {
                if (Equals(this.workTypes, value))
                {
                    return;
                }

                this.workTypes = value;
                this.OnPropertyChanged(nameof(this.WorkTypes));
            }
        }

        private List<PhraseItemModel> equipments;

        public List<PhraseItemModel> Equipments
        {
            get => this.equipments;
            set
            {
                if (Equals(this.equipments, value))
                {
                    return;
                }

                this.equipments = value;
                this.OnPropertyChanged(nameof(this.Equipments));
            }
        }

        private List<PhraseItemModel> shiftDocketVehicleItems;

        /// <summary>
        /// One entry per docket vehicle: Id and Value are the vehicle id (Value as text) and Text
        /// is the rego.
        /// </summary>
        public List<PhraseItemModel> ShiftDocketVehicleItems
        {
            get => this.shiftDocketVehicleItems;
            set
            {
                if (Equals(this.shiftDocketVehicleItems, value))
                {
                    return;
                }

                this.shiftDocketVehicleItems = value;
                this.OnPropertyChanged(nameof(this.ShiftDocketVehicleItems));
            }
        }

        private ICommand showTabCommand;

        /// <summary>
        /// ICommand properties are assigned once by RegisterCommands during construction.
        /// </summary>
        public ICommand ShowTabCommand
        {
            get => this.showTabCommand;
            set
            {
                if (Equals(this.showTabCommand, value))
                {
                    return;
                }

                this.showTabCommand = value;
                this.OnPropertyChanged(nameof(this.ShowTabCommand));
            }
        }

        private ICommand saveShiftDocketCommand;

        public ICommand SaveShiftDocketCommand
        {
            get => this.saveShiftDocketCommand;
            set
            {
                if (Equals(this.saveShiftDocketCommand, value))
                {
                    return;
                }

                this.saveShiftDocketCommand = value;
                this.OnPropertyChanged(nameof(this.SaveShiftDocketCommand));
            }
        }

        private ICommand approveDocketCommand;

        public ICommand ApproveDocketCommand
        {
            get => this.approveDocketCommand;
            set
            {
                if (Equals(this.approveDocketCommand, value))
                {
                    return;
                }

                this.approveDocketCommand = value;
                this.OnPropertyChanged(nameof(this.ApproveDocketCommand));
            }
        }

        private ICommand addAfterCareCommand;

        public ICommand AddAfterCareCommand
        {
            get => this.addAfterCareCommand;
            set
            {
                if (Equals(this.addAfterCareCommand, value))
                {
                    return;
                }

                this.addAfterCareCommand = value;
                this.OnPropertyChanged(nameof(this.AddAfterCareCommand));
            }
        }

        private ICommand signOffDocketCommand;

        public ICommand SignOffDocketCommand
        {
            get => this.signOffDocketCommand;
            set
            {
                if (Equals(this.signOffDocketCommand, value))
                {
                    return;
                }

                this.signOffDocketCommand = value;
                this.OnPropertyChanged(nameof(this.SignOffDocketCommand));
            }
        }
        /// <summary>
        /// Each instance creates its own ApplicationContext; Initialize then builds validators,
        /// collections and commands before any load.
        /// </summary>
        public ShiftDocketViewModel()
        {
            this.applicationContext = new ApplicationContext();
            this.Initialize();
        }

        /// <summary>
        /// Hooks AfterCares change events, so VisibleAfterCares follows AfterCares only after
        /// OnLoad has run.
        /// </summary>
        public override void OnLoad()
        {
            base.OnLoad();

            this.RegisterSubscriptions();
        }

        /// <summary>
        /// Unloading disposes the view model, which unhooks the after-care handler again.
        /// </summary>
        public override void OnUnload()
        {
            base.OnUnload();

            this.Dispose();
        }

        public override void Dispose()
        {
            base.Dispose();

            // Removing a handler that was never added is a no-op for a standard event, so Dispose
            // also works when OnLoad was never called.
            this.AfterCares.CollectionChanged -= this.OnAfterCaresChanged;
        }

        /// <summary>
        /// Stores the id first because GetShiftDocket reads it from the field rather than taking a
        /// parameter.
        /// </summary>
        public void SetShiftDocket(int shiftDocketId)
        {
            this.shiftDocketId = shiftDocketId;
            this.GetShiftDocket();
        }

        public void GetShiftDocket()
        {
            // The message is cleared before the Busy check, so a call turned away as busy still
            // clears any shown message.
            this.ClearMessage();
            if (this.Busy)
            {
                return;
            }

            // Offline calls make no request and only show a message; Busy is never set on that
            // path.
            if (CrossConnectivity.Current.IsConnected)
            {
                this.Busy = true;

                var request = new ShiftDocketRequest
                {
                    ShiftDocketId = this.shiftDocketId
                };

                // The transport error string is checked first, then the server's IsSuccess flag,
                // and only a success reaches Update.
                this.applicationContext.shiftController.GetShiftDocket(request, (result, error) =>
                {
                    if (!String.IsNullOrEmpty(error))
                    {
                        this.SetMessage(error, true);
                    }
                    else if (result.IsSuccess == false)
                    {
                        this.SetMessage(result.ScriptException.Message, true);
                    }
                    else
                    {
                        this.Update(result.Model);
                        // Loaded is set only after Update has applied a successful result.
                        this.Loaded = true;
                    }

                    // Busy is released on all three callback branches, so a failed load doesn't
                    // block later calls.
                    this.Busy = false;
                });
            }
            else
            {
                this.SetMessage("Network connection required.", true);
            }
        }

        /// <summary>
        /// Copies a server model into this view model and rebuilds every child collection. A null
        /// model changes nothing, but the required rules are still recomputed at the end.
        /// </summary>
        public void Update(ShiftDocketModel model)
        {
            // Stops the SupervisorNotAvailable setter from recomputing required rules halfway
            // through, while the settings it depends on are still the old ones.
            this.Updating = true;
            if (model != null)
            {
                this.shiftDocketId = model.ShiftDocketId;
                this.ShiftDate = model.ShiftDate;
                this.ShiftType = model.ShiftType;
                this.Client = model.CompanyName;
                this.Location = model.Location;
                this.SiteForeman = model.SiteForeman;
                this.DocketNumber = model.DocketNumber;
                this.ContactEmail = model.ContactEmail;
                // Only Value is written so the Validatable registered in Initialize stays the one
                // that gets validated.
                this.SupervisorEmail.Value = model.SupervisorEmail;
                this.PurchaseOrderNumber = model.PurchaseOrderNumber;
                this.Comment = model.Comment;
                this.HasIncompleteChecklists = model.HasIncompleteChecklists;
                this.MissingRequiredChecklists = model.MissingRequiredChecklists;
                this.MissingRequiredDriverChecklists = model.MissingRequiredDriverChecklists;
                this.ShiftPermitName = model.ShiftPermitName;
                this.ShiftPermitDeactivationPending = model.ShiftPermitDeactivationPending;
                this.DocketStartNotEarlierThanSchedule = model.DocketStartNotEarlierThanSchedule;
                this.ShowAppDocketNumberEntry = model.ShowAppDocketNumberEntry;
                this.WorkTypes = model.WorkTypes;
                this.Equipments = model.Equipments;
                this.Approved = model.Approved;
                this.ApprovedBy.Value = model.ApprovedBy;
                // This setter calls SetDocketSignoffValidations, which returns early here.
                // DocketApprovalNameRequired and the other flags it reads are only copied a few
                // lines later.
                this.SupervisorNotAvailable = model.SupervisorNotAvailable;
                this.Rating = model.Rating;
                this.RatingComments = model.RatingComments;
                this.ShiftDocketRating = model.ShiftDocketRating;
                this.ShiftDocketRatingQuestion = model.ShiftDocketRatingQuestion;
                this.ShiftDocketRatingAdditionalText = model.ShiftDocketRatingAdditionalText;
                this.ShiftDocketMaxRating = model.ShiftDocketMaxRating;
                this.DocketApprovalNameRequired = model.DocketApprovalNameRequired;
                this.DocketSupervisorNotAvailableReasonCode = model.DocketSupervisorNotAvailableReasonCode;
                this.DocketSupervisorVerbalApproval = model.DocketSupervisorVerbalApproval;
                this.AppDocketStartDateLocked = model.AppDocketStartDateLocked;
                this.AppShowScheduledStart = model.AppShowScheduledStart;
                this.AppAllowWorkTypeEdit = model.AppAllowWorkTypeEdit;
                this.AppDocketMinuteStep = model.AppDocketMinuteStep;
                this.BreakStartRequired = model.BreakStartRequired;
                this.BreakStartCopyDown = model.BreakStartCopyDown;
                this.BreakMinsCopyDown = model.BreakMinsCopyDown;

                // With no ApprovedDate the previous text stays, which is the placeholder on a
                // first load.
                if (model.ApprovedDate.HasValue)
                {
                    this.ApprovedDateTimeText = model.ApprovedDate.GetDisplayDateTimeFromDate();
                }

                this.RowVersion = model.RowVersion;

                // Each row is built and filled before the collection is replaced, so bindings see
                // one change instead of one per employee.
                var employeeViewModels = new List<ShiftDocketEmployeeViewModel>();
                int employeeCount = model.Employees.Count;
                int employeeIndex = 1;
                foreach (ShiftDocketEmployeeModel e in model.Employees)
                {
                    var evm = new ShiftDocketEmployeeViewModel(this);
                    evm.Update(e);
                    employeeViewModels.Add(evm);

                    // employeeIndex counts from 1. With 3 employees, rows 1 and 2 get CanCopyTimes
                    // and row 3 does not, since no row follows it for CopyWorkTimes to fill.
                    if (employeeIndex < employeeCount)
                    {
                        evm.CanCopyTimes = true;
                    }

                    employeeIndex++;
                }
                this.Employees.ReplaceRange(employeeViewModels);

                var vehicleViewModels = new List<ShiftDocketVehicleViewModel>();
                var vehicles = new List<PhraseItemModel>();
                foreach (ShiftDocketVehicleModel v in model.Vehicles)
                {
                    var vvm = new ShiftDocketVehicleViewModel();
                    vvm.Update(v);
                    vehicleViewModels.Add(vvm);

                    // Each vehicle also becomes a pick-list item keyed by its docket vehicle id.
                    vehicles.Add(new PhraseItemModel
                    {
                        Id = v.ShiftDocketVehicleId,
                        Text = v.Rego,
                        Value = v.ShiftDocketVehicleId.ToString()
                    });
                }
                this.Vehicles.ReplaceRange(vehicleViewModels);
                this.ShiftDocketVehicleItems = vehicles;

                // Arrow boards are rebuilt before after-cares because replacing AfterCares can
                // trigger RefreshAfterCares, which walks ArrowBoards to set CanAddToAfterCare.
                var arrowBoardViewModels = new List<ShiftDocketArrowBoardViewModel>();
                foreach (ShiftDocketArrowBoardModel ab in model.Boards)
                {
                    var abvm = new ShiftDocketArrowBoardViewModel(this);
                    abvm.Update(ab);
                    arrowBoardViewModels.Add(abvm);
                }
                this.ArrowBoards.ReplaceRange(arrowBoardViewModels);


                var afterCareViewModels = new List<ShiftDocketAfterCareViewModel>();
                foreach (ShiftDocketAfterCareModel ac in model.AfterCares)
                {
                    var acvm = new ShiftDocketAfterCareViewModel(this);
                    acvm.Update(ac);
                    afterCareViewModels.Add(acvm);
                }
                // When the handler is hooked, this replacement raises CollectionChanged and
                // RefreshAfterCares rebuilds VisibleAfterCares.
                this.AfterCares.ReplaceRange(afterCareViewModels);
            }
            // Cleared even when the model was null, so later setter changes recompute the rules
            // again.
            this.Updating = false;

            // Runs with every flag copied, so the required rules reflect the loaded docket.
            this.SetDocketSignoffValidations();
        }

        /// <summary>
        /// Builds the save payload from only the editable header fields, the RowVersion and the
        /// child rows; approval data goes through SignOffDocket instead.
        /// </summary>
        public ShiftDocketModel GetData()
        {
            var model = new ShiftDocketModel()
            {
                ShiftDocketId = this.shiftDocketId,
                DocketNumber = this.DocketNumber,
                PurchaseOrderNumber = this.PurchaseOrderNumber,
                Comment = this.Comment,
                RowVersion = this.RowVersion,
                Employees = new List<ShiftDocketEmployeeModel>()
            };

            foreach (ShiftDocketEmployeeViewModel evm in this.Employees)
            {
                model.Employees.Add(evm.GetData());
            }

            // Iterates AfterCares rather than VisibleAfterCares, so rows flagged Deleted are still
            // sent with the save.
            model.AfterCares = new List<ShiftDocketAfterCareModel>();
            foreach (ShiftDocketAfterCareViewModel acvm in this.AfterCares)
            {
                model.AfterCares.Add(acvm.GetData());
            }

            model.Vehicles = new List<ShiftDocketVehicleModel>();
            foreach (ShiftDocketVehicleViewModel vvm in this.Vehicles)
            {
                model.Vehicles.Add(vvm.GetData());
            }

            return model;
        }

        #region After Cares
        /// <summary>
        /// Adding to AfterCares raises CollectionChanged, which updates the visible list and arrow
        /// board availability once the handler is hooked.
        /// </summary>
        public void AddToAfterCare(ShiftDocketAfterCareModel model)
        {
            var vm = new ShiftDocketAfterCareViewModel(this);
            vm.Update(model);
            this.AfterCares.Add(vm);
        }

        /// <summary>
        /// Rows without an id have never been saved and are dropped outright. Saved rows are kept
        /// and flagged Deleted so GetData still passes them on.
        /// </summary>
        public void RemoveAfterCare(ShiftDocketAfterCareViewModel shiftDocketAfterCareViewModel)
        {
            if (shiftDocketAfterCareViewModel.ShiftDocketAfterCareId.HasValue == false)
            {
                this.AfterCares.Remove(shiftDocketAfterCareViewModel);
            }
            else
            {
                // Flipping Deleted doesn't change the collection, so no CollectionChanged fires;
                // the explicit refresh hides the row and frees its arrow board.
                shiftDocketAfterCareViewModel.Deleted = true;
                this.RefreshAfterCares();
            }
        }

        /// <summary>
        /// Copies the given employee's times into every employee after it in list order; for
        /// example, with 4 employees and the second one passed in, rows 3 and 4 receive them.
        /// </summary>
        public void CopyWorkTimes(ShiftDocketEmployeeViewModel employee)
        {
            int employeeIndex = this.Employees.IndexOf(employee);
            int employeeCount = this.Employees.Count();
            for (int i = employeeIndex + 1; i < employeeCount; i++)
            {
                this.Employees[i].CopyWorkTimes(employee);
            }
        }
        #endregion

        /// <summary>
        /// Signs off the docket. It validates the approval fields, builds an approval request for
        /// whichever path SupervisorNotAvailable selects, adds location when available and posts
        /// it. It is async void, so callers can't await it or observe its exceptions.
        /// </summary>
        public async void SignOffDocket()
        {
            this.ClearMessage();
            if (this.Busy)
            {
                return;
            }

            if (CrossConnectivity.Current.IsConnected)
            {
                // Busy is set before validation, so a second tap during the awaited signature read
                // is ignored; it is released again when validation fails.
                this.Busy = true;
                var isValid = await this.ValidateDocketApproval();
                // On success Busy stays set across the signature read, location lookup and
                // request, until the approval callback clears it.
                this.Busy = isValid;
                if (isValid)
                {
                    var request = new ShiftDocketApprovalRequest();
                    request.ShiftDocketId = this.shiftDocketId;
                    request.SupervisorNotAvailable = this.SupervisorNotAvailable;

                    if (!this.SupervisorNotAvailable)
                    {
                        if (this.DocketApprovalNameRequired)
                        {
                            // Joins first and last name with a single space into the one
                            // ApprovedBy value the request carries.
                            request.ApprovedBy = StringExtensions.Concat(" ", true, new string[] { this.ApprovedByFirstName.Value, this.ApprovedByLastName.Value });
                        }
                        else
                        {
                            request.ApprovedBy = this.ApprovedBy.Value;
                        }
                        request.SupervisorEmail = this.SupervisorEmail.Value;
                        request.VerbalApproval = this.VerbalApproval;
                        // A verbal approval sends the typed reason instead of signature bytes;
                        // otherwise the signature is read again here, separately from the read
                        // done during validation.
                        if (this.VerbalApproval)
                        {
                            request.SignatureNotAvailableReason = this.SignatureNotAvailableReason.Value;
                        }
                        else
                        {
                            request.Signature = await this.GetSignature();
                        }
                        // Rating fields are sent only when the rating setting is on; otherwise
                        // they stay unset on the request.
                        if (this.ShiftDocketRating)
                        {
                            request.Rating = this.Rating;
                            request.RatingComments = this.RatingComments;
                        }
                    }
                    else
                    {
                        // Without a supervisor only the code and reason are sent; name, e-mail,
                        // signature and rating are left unset.
                        request.ApprovalCode = this.ApprovalCode.Value;
                        request.NotAvailableReason = this.NotAvailableReason.Value;
                    }

                    // The local time is kept for the on-screen text, while the request carries
                    // UTC.
                    var approvedDateTimeLocal = DateTime.Now;
                    request.ApprovedDateTime = DateTime.UtcNow;

                    // Coordinates and address are attached only when a location is available;
                    // otherwise the request goes without them.
                    var geoLocation = await this.GetCurrentLocation();
                    if (geoLocation.LocationAvailable)
                    {
                        request.Latitude = geoLocation.Latitude;
                        request.Longitude = geoLocation.Longitude;
                        request.Address = geoLocation.Address;
                    }

                    this.applicationContext.shiftController.ApproveShiftDocket(request, (result, error) =>
                    {
                        // Busy is released first, so every outcome of the approval callback frees
                        // the view model.
                        this.Busy = false;

                        if (!String.IsNullOrEmpty(error))
                        {
                            this.SetMessage(error, true);
                        }
                        else if (result.IsSuccess == false)
                        {
                            this.SetMessage(result.ScriptException.Message, true);
                        }
                        else
                        {
                            this.Approved = true;
                            // For example, with no supervisor the approver line reads "Supervisor
                            // was not available."; otherwise it shows the name that was sent.
                            this.ApprovedBy.Value = request.SupervisorNotAvailable ? "Supervisor was not available." : request.ApprovedBy;
                            this.ApprovedDateTimeText = approvedDateTimeLocal.GetDisplayDateTimeFromDate();
                        }
                    });
                }
            }
            else
            {
                this.SetMessage("Network connection required.", true);
            }
        }

        /// <summary>
        /// Sets up validators, empty collections, the initial tab and commands. It runs once from
        /// the constructor, before any data is loaded.
        /// </summary>
        private void Initialize()
        {
            this.SupervisorEmail = new Validatable<string>();
            this.SupervisorEmail.ValidationRules.Add(new EmailValidationRule<string>()
            {
                Error = "Invalid E-mail Address."
            });

            // Required rules start disabled; SetDocketSignoffValidations turns them on according
            // to the sign-off path and settings.
            this.ApprovedBy = new Validatable<string>();
            this.ApprovedBy.ValidationRules.Add(new RequiredValidationRule<string>()
            {
                DataType = DataTypes.Text,
                Error = "Approved By is required.",
                Enabled = false
            });

            this.ApprovedByFirstName = new Validatable<string>();
            this.ApprovedByFirstName.ValidationRules.Add(new RequiredValidationRule<string>()
            {
                DataType = DataTypes.Text,
                Error = "First Name is required.",
                Enabled = false
            });

            this.ApprovedByLastName = new Validatable<string>();
            this.ApprovedByLastName.ValidationRules.Add(new RequiredValidationRule<string>()
            {
                DataType = DataTypes.Text,
                Error = "Last Name is required.",
                Enabled = false
            });

            this.ApprovalCode = new Validatable<string>();
            this.ApprovalCode.ValidationRules.Add(new RequiredValidationRule<string>()
            {
                DataType = DataTypes.Text,
                Error = "Approval Code is required.",
                Enabled = false
            });

            this.NotAvailableReason = new Validatable<string>();
            this.NotAvailableReason.ValidationRules.Add(new RequiredValidationRule<string>()
            {
                DataType = DataTypes.Text,
                Error = "Not available reason is required.",
                Enabled = false
            });

            this.SignatureNotAvailableReason = new Validatable<string>();
            this.SignatureNotAvailableReason.ValidationRules.Add(new RequiredValidationRule<string>()
            {
                DataType = DataTypes.Text,
                Error = "Signature not available reason is required.",
                Enabled = false
            });

            // Registers all seven fields for base validation; ValidateDocketApproval checks them
            // through base.Validate.
            this.Validatables.Add(this.SupervisorEmail);
            this.Validatables.Add(this.ApprovedBy);
            this.Validatables.Add(this.ApprovedByFirstName);
            this.Validatables.Add(this.ApprovedByLastName);
            this.Validatables.Add(this.ApprovalCode);
            this.Validatables.Add(this.NotAvailableReason);
            this.Validatables.Add(this.SignatureNotAvailableReason);

            this.ShowShiftDocketDetails = true;

            this.WorkTypes = new List<PhraseItemModel>();
            this.Equipments = new List<PhraseItemModel>();
            this.ShiftDocketVehicleItems = new List<PhraseItemModel>();

            this.Employees = new ObservableRangeCollection<ShiftDocketEmployeeViewModel>();
            this.Vehicles = new ObservableRangeCollection<ShiftDocketVehicleViewModel>();
            this.ArrowBoards = new ObservableRangeCollection<ShiftDocketArrowBoardViewModel>();
            this.AfterCares = new ObservableRangeCollection<ShiftDocketAfterCareViewModel>();
            this.VisibleAfterCares = new ObservableRangeCollection<ShiftDocketAfterCareViewModel>();

            // Placeholder shown until a stored approval date or a successful sign-off replaces it.
            this.ApprovedDateTimeText = "{approved data and time will be set when signature is saved}";
            this.ValidSignature = true;

            this.RegisterCommands();
        }

        /// <summary>
        /// A successful plain save broadcasts LoadShifts; approval saves pass a callback and skip
        /// this message.
        /// </summary>
        private void OnShiftDocketSaved()
        {
            MessagingCenter.Send(this, MessageTypes.LoadShifts.ToString());
        }

        #region  commands
        /// <summary>
        /// SaveShiftDocketCommand saves without approval checks, while ApproveDocketCommand saves
        /// with them and then continues to the approval step.
        /// </summary>
        private void RegisterCommands()
        {
            this.SaveShiftDocketCommand = new Command(async () =>
            {
                await this.SaveShiftDocket(false);
            });

            // This command doesn't sign off by itself; it only sends the ApproveDocketConfirmation
            // message.
            this.SignOffDocketCommand = new Command(() =>
            {
                MessagingCenter.Send(this, MessageTypes.ApproveDocketConfirmation.ToString());
            });

            // The command parameter is the tab name passed to ActivateTab.
            this.ShowTabCommand = new Command<string>((tab) =>
            {
                this.ActivateTab(tab);
            });

            this.ApproveDocketCommand = new Command(async () =>
            {
                await this.ApproveDocket();
            });

            this.AddAfterCareCommand = new Command(this.AddAfterCare);
        }

        /// <summary>
        /// Saves the docket. The Busy check and ClearMessage come first, then validation with
        /// alerts, then the save request. The callback, when given, replaces the LoadShifts message
        /// on success and gets false when the server reports the docket as not saved.
        /// </summary>
        private async Task SaveShiftDocket(bool approveDocket, Action<bool> callback = null)
        {
            this.ClearMessage();
            if (this.Busy)
            {
                return;
            }

            if (CrossConnectivity.Current.IsConnected)
            {
                // Busy is set only after validation, so alerts raised by Validate are shown before
                // the view model is marked busy.
                var isValid = await this.Validate(approveDocket);
                if (isValid)
                {
                    this.Busy = true;

                    // The payload is taken once validation has passed, from the same rows that
                    // were validated.
                    var model = this.GetData();

                    this.applicationContext.shiftController.SaveShiftDocket(model, (result, error) =>
                    {
                        // Busy is cleared before anything else so a failed save can be retried.
                        this.Busy = false;
                        if (!String.IsNullOrEmpty(error))
                        {
                            this.SetMessage(error, true);
                        }
                        else if (result.IsSuccess == false)
                        {
                            this.SetMessage(result.ScriptException.Message, true);
                        }
                        else
                        {
                            var response = result.Model;
                            // Saved means the server accepted the save. A transport error or
                            // IsSuccess false only shows a message and never calls the callback.
                            if (response.Saved)
                            {
                                if (callback != null)
                                {
                                    callback(response.Saved);
                                }
                                else
                                {
                                    this.OnShiftDocketSaved();
                                }
                            }
                            else
                            {
                                // An unsaved response shows its error and updates
                                // DocketCreatedByChanged before the callback gets false.
                                this.SetMessage(response.Error, true);
                                this.DocketCreatedByChanged = response.DocketCreatedByChanged;
                                if (callback != null)
                                {
                                    callback(false);
                                }

                                // A concurrency conflict is broadcast with the error text after
                                // the message and callback have been handled.
                                if (response.ConcurrencyError)
                                {
                                    MessagingCenter.Send(this, MessageTypes.DocketConcurrencyError.ToString(), response.Error);
                                }
                            }
                        }
                    });
                }
            }
            else
            {
                this.SetMessage("Network connection required.", true);
            }
        }

        /// <summary>
        /// Runs the save with approval checks, and only a saved docket moves on to the
        /// LoadDocketApproval message.
        /// </summary>
        private async Task ApproveDocket()
        {
            await this.SaveShiftDocket(true, saved =>
            {
                if (saved)
                {
                    MessagingCenter.Send(this, MessageTypes.LoadDocketApproval.ToString());
                }
            });
        }
        #endregion

        /// <summary>
        /// Validates every employee, visible after-care and vehicle row without stopping at the
        /// first failure, so each invalid row shows its own errors. One alert then lists the
        /// failing groups, and approval adds permit and checklist checks only when the rows are
        /// valid.
        /// </summary>
        private async Task<bool> Validate(bool approveDocket)
        {
            var returnValue = true;

            var employeesValid = true;
            foreach (ShiftDocketEmployeeViewModel e in this.Employees)
            {
                // Employees and vehicles are told whether this is an approval save; after-cares
                // use the same checks either way.
                if (!e.Validate(approveDocket))
                {
                    employeesValid = false;
                    returnValue = false;
                }
            }

            var afterCaresValid = true;
            foreach (ShiftDocketAfterCareViewModel ac in this.VisibleAfterCares)
            {
                if (!ac.Validate())
                {
                    afterCaresValid = false;
                    returnValue = false;
                }
            }

            var vehiclesValid = true;
            foreach (ShiftDocketVehicleViewModel v in this.Vehicles)
            {
                if (!v.Validate(approveDocket))
                {
                    vehiclesValid = false;
                    returnValue = false;
                }
            }

            // For example, invalid employees and vehicles give one alert with two lines, the
            // employee line first and then the vehicle line.
            if (!returnValue)
            {
                var invalidErrors = new List<string>();

                if (!employeesValid)
                {
                    invalidErrors.Add("Please correct invalid employee details.");
                }
                if (!afterCaresValid)
                {
                    invalidErrors.Add("Please correct invalid after care details.");
                }
                if (!vehiclesValid)
                {
                    invalidErrors.Add("Please correct invalid vehicle details.");
                }

                // error modal
                await AlertService.Alert("Invalid Data", StringExtensions.Concat(Environment.NewLine, true, invalidErrors.ToArray()), "Ok");
            }

            // Approval checks run only when every row is valid. They are tried in order, and only
            // the first failing one is alerted.
            if (returnValue & approveDocket)
            {
                // check for missing checklists
                if (ShiftPermitDeactivationPending)
                {
                    // Falls back to the word "permit" when no permit name came with the docket.
                    var permitName = string.IsNullOrEmpty(this.ShiftPermitName) ? "permit" : this.ShiftPermitName;
                    await AlertService.Alert(permitName, "Docket Approval cannot start until the " + permitName + " has been Deactivated.", "Ok");
                    returnValue = false;
                }
                else if (this.HasIncompleteChecklists)
                {
                    // Incomplete checklists block approval before missing ones are even looked at.
                    await AlertService.Alert("Incomplete Checklists", "Docket can't be approved. Please complete all checklists on the shift before approving docket.", "Ok");
                    returnValue = false;
                }
                else if (this.MissingRequiredChecklists.Any() || this.MissingRequiredDriverChecklists.Any())
                {
                    var missingChecklists = new List<string>();
                    if (this.MissingRequiredChecklists.Any())
                    {
                        missingChecklists.AddRange(this.MissingRequiredChecklists);
                    }
                    if (this.MissingRequiredDriverChecklists.Any())
                    {
                        // For example, if driver checklists are missing for shift employees 5 and
                        // 9 and employee 9 is a no-show, only the checklist for employee 5 is
                        // listed.
                        var noShowShiftEmployees = this.Employees.Where(e => e.NoShow).Select(e => e.ShiftEmployeeId).ToList();
                        var checklists = this.MissingRequiredDriverChecklists.Where(c => !noShowShiftEmployees.Contains(c.DriverShiftEmployeeId)).Select(c => c.FormattedDriverChecklistTemplateName).ToList();
                        missingChecklists.AddRange(checklists);
                    }
                    
                    // When every missing entry belonged to a no-show driver and no other checklist
                    // is missing, the list is empty and approval passes.
                    if (missingChecklists.Any())
                    {
                        // The fixed sentence and the checklist names are separated by a blank
                        // line, and the names are one per line.
                        var message = StringExtensions.Concat(Environment.NewLine + Environment.NewLine, true, new string[] { "Docket can’t be approved.  Please create and submit all mandatory Checklists before approving docket.", StringExtensions.Concat(Environment.NewLine, true, missingChecklists.ToArray()) });
                        await AlertService.Alert("Missing Mandatory Checklists", message, "Ok");
                        returnValue = false;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Checks the registered Validatables and, when a supervisor is available without verbal
        /// approval, requires signature bytes from GetSignature. Both checks always run, so field
        /// errors and the signature flag are updated together.
        /// </summary>
        private async Task<bool> ValidateDocketApproval()
        {
            var isValid = base.Validate();
            var validSignature = true;
            if (!this.SupervisorNotAvailable && !this.VerbalApproval)
            {
                byte[] signatureData = await this.GetSignature();
                validSignature = signatureData != null;
                this.ValidSignature = validSignature;
            }

            return isValid && validSignature;
        }

        /// <summary>
        /// Hides every tab and then shows the named one; an unknown name leaves all six tabs
        /// hidden.
        /// </summary>
        private void ActivateTab(string tab)
        {
            this.ShowShiftDocketDetails = false;
            this.ShowEmployees = false;
            this.ShowVehicles = false;
            this.ShowArrowBoards = false;
            this.ShowAfterCares = false;
            this.ShowSignOff = false;

            switch (tab)
            {
                case "Details":
                    this.ShowShiftDocketDetails = true;
                    break;
                case "Employees":
                    this.ShowEmployees = true;
                    break;
                case "Vehicles":
                    this.ShowVehicles = true;
                    break;
                case "ArrowBoards":
                    this.ShowArrowBoards = true;
                    break;
                case "AfterCares":
                    this.ShowAfterCares = true;
                    break;
                case "SignOff":
                    this.ShowSignOff = true;
                    break;
            }
        }

        /// <summary>
        /// New after-care rows have no id and start with quantity enabled; adding them triggers the
        /// after-care refresh.
        /// </summary>
        private void AddAfterCare()
        {
            var afterCare = new ShiftDocketAfterCareViewModel(this);
            afterCare.Update(new ShiftDocketAfterCareModel()
            {
                EnableQuantity = true
            });
            this.AfterCares.Add(afterCare);
        }

        /// <summary>
        /// Pairs with Dispose, which removes this same handler.
        /// </summary>
        private void RegisterSubscriptions()
        {
            this.AfterCares.CollectionChanged += this.OnAfterCaresChanged;
        }

        /// <summary>
        /// Any add, remove or replace on AfterCares rebuilds the visible list.
        /// </summary>
        private void OnAfterCaresChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.RefreshAfterCares();
        }
        /// <summary>
        /// Rebuilds VisibleAfterCares and marks which arrow boards can still be added to an
        /// after-care.
        /// </summary>
        private void RefreshAfterCares()
        {
            // A deferred query; it is evaluated against the current AfterCares both for the board
            // ids and for the final ReplaceRange.
            var visibleAfterCares = this.AfterCares.Where(ac => !ac.Deleted);
            var arrowBoardIds = visibleAfterCares.Where(ac => ac.ShiftDocketArrowBoardId.HasValue).Select(ac => ac.ShiftDocketArrowBoardId.Value).ToList();
            foreach (ShiftDocketArrowBoardViewModel ab in this.ArrowBoards)
            {
                // A board already used by a visible after-care can't be added again. For example,
                // a visible after-care on board 7 makes board 7 false, and flagging that
                // after-care Deleted makes it true again.
                var canAddToAfterCare = !arrowBoardIds.Contains(ab.ShiftDocketArrowBoardId);
                ab.SetCanAddToAfterCare(canAddToAfterCare);
            }

            this.VisibleAfterCares.ReplaceRange(visibleAfterCares);
        }

        /// <summary>
        /// Recomputes which sign-off fields are required from SupervisorNotAvailable,
        /// VerbalApproval and the three docket settings. It is skipped while Update runs and called
        /// once Update finishes.
        /// </summary>
        private void SetDocketSignoffValidations()
        {
            if (this.Updating == false)
            {
                var supervisorAvailable = !this.SupervisorNotAvailable;
                var docketApprovalNameRequired = this.DocketApprovalNameRequired;
                var supervisorNotAvailableReasonCode = this.DocketSupervisorNotAvailableReasonCode;

                var supervisorVerbalApproval = this.DocketSupervisorVerbalApproval;
                var verbalApproval = this.VerbalApproval;
                // With a supervisor available, exactly one of ApprovedBy or the first and last
                // name pair is required, chosen by DocketApprovalNameRequired.
                this.ApprovedBy.SetRequired(supervisorAvailable && !this.DocketApprovalNameRequired);
                this.ApprovedByFirstName.SetRequired(supervisorAvailable && docketApprovalNameRequired);
                this.ApprovedByLastName.SetRequired(supervisorAvailable && docketApprovalNameRequired);
                // The reason for a missing signature is needed only when verbal approval is
                // allowed by the setting and chosen by the user.
                this.SignatureNotAvailableReason.SetRequired(supervisorAvailable && supervisorVerbalApproval && verbalApproval);

                // Without a supervisor, code and reason are required together, and only when the
                // reason code setting is on.
                this.ApprovalCode.SetRequired(!supervisorAvailable && supervisorNotAvailableReasonCode);
                this.NotAvailableReason.SetRequired(!supervisorAvailable && supervisorNotAvailableReasonCode);
            }
        }        
    }
}
