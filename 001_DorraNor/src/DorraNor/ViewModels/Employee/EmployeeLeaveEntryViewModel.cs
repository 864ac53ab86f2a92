/*
 * Edits one leave (unavailability) entry. OnLoad requests an EmployeeLeaveEntryModel for
 * EmployeeUnavailableItem. Update then fills the three picker lists and the seven Validatable
 * fields from it, with Updating set. When the user picks an unavailable shift type,
 * UnavailableShiftTypeChanged fixes or frees the start and finish shift pickers. SaveEmployeeLeave
 * checks the fields with Validate, which runs base validation and then a date-order check. It then
 * builds an EmployeeLeaveRequest in GetData and calls the caller's callback only when the server
 * reports success. EmployeeUnavailableItem is read both when loading and when saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmHelpers;
using RennoNia.Models;
using RennoNia.Models.Core;
using RennoNia.Models.Enums;
using RennoNia.Models.Employee;
using Xamarin.Essentials;
using DorraNor.ApplicationModule;
using Plugin.Settings;
using DorraNor.Validations;
using RennoNia;
using RennoNia.Models.Extensions;
using Plugin.Connectivity;

namespace DorraNor.ViewModels.Employee
{
    public class EmployeeLeaveEntryViewModel : ViewModelBase
    {
        /// <summary>
        /// Each instance creates its own ApplicationContext, and both the load and the save go
        /// through its employeeController.
        /// </summary>
        private readonly ApplicationContext applicationContext;
        #region Public Properties
        /// <summary>
        /// Passed to the controller when loading. GetData copies its Id into the request only when
        /// HasValue() is true; otherwise EmployeeUnavailableId is left unset.
        /// </summary>
        private LinkedItem employeeUnavailableItem;
        public LinkedItem EmployeeUnavailableItem
        {
            get { return employeeUnavailableItem; }
            set
            {
                if (Equals(employeeUnavailableItem, value))
                {
                    return;
                }

                employeeUnavailableItem = value;
                OnPropertyChanged(Props.EmployeeUnavailableItem);
            }
        }

        private Validatable<PhraseItemModel> unavailableReason;
        public Validatable<PhraseItemModel> UnavailableReason
        {
            get { return unavailableReason; }
            set
            {
                if (Equals(unavailableReason, value))
                {
                    return;
                }

                unavailableReason = value;
                OnPropertyChanged(Props.UnavailableReason);
            }
        }

        /// <summary>
        /// Initialize gives this field an OnValueChanged handler that drives the start and finish
        /// shift pickers.
        /// </summary>
        private Validatable<PhraseItemModel> unavailableShiftType;
        public Validatable<PhraseItemModel> UnavailableShiftType
        {
            get { return unavailableShiftType; }
            set
            {
                if (Equals(unavailableShiftType, value))
                {
                    return;
                }

                unavailableShiftType = value;
                OnPropertyChanged(Props.UnavailableShiftType);
            }
        }

        private Validatable<DateTime?> startDate;
        public Validatable<DateTime?> StartDate
        {
            get { return startDate; }
            set
            {
                if (Equals(startDate, value))
                {
                    return;
                }

                startDate = value;
                OnPropertyChanged(Props.StartDate);
            }
        }

        private Validatable<PhraseItemModel> startShiftType;
        public Validatable<PhraseItemModel> StartShiftType
        {
            get { return startShiftType; }
            set
            {
                if (Equals(startShiftType, value))
                {
                    return;
                }

                startShiftType = value;
                OnPropertyChanged(Props.StartShiftType);
            }
        }

        private Validatable<DateTime?> finishDate;
        public Validatable<DateTime?> FinishDate
        {
            get { return finishDate; }
            set
            {
                if (Equals(finishDate, value))
                {
                    return;
                }

                finishDate = value;
                OnPropertyChanged(Props.FinishDate);
            }
        }

        private Validatable<PhraseItemModel> finishShiftType;
        public Validatable<PhraseItemModel> FinishShiftType
        {
            get { return finishShiftType; }
            set
            {
                if (Equals(finishShiftType, value))
                {
                    return;
                }

                finishShiftType = value;
                OnPropertyChanged(Props.FinishShiftType);
            }
        }

        private Validatable<string> comments;
        public Validatable<string> Comments
        {
            get { return comments; }
            set
            {
                if (Equals(comments, value))
                {
                    return;
                }

                comments = value;
                OnPropertyChanged(Props.Comments);
            }
        }

        /// <summary>
        /// This is false when the chosen unavailable shift fixes both start and finish to the day
        /// or the night shift.
        /// </summary>
        private bool enableShiftType;
        public bool EnableShiftType
        {
            get { return enableShiftType; }
            set
            {
                if (enableShiftType == value)
                {
                    return;
                }

                enableShiftType = value;
                OnPropertyChanged(Props.EnableShiftType);
            }
        }

        /// <summary>
        /// This is true while Update fills the fields, so setting UnavailableShiftType.Value then
        /// does not run UnavailableShiftTypeChanged. The start and finish shifts therefore come
        /// from the model, and Update sets EnableShiftType itself at the end.
        /// </summary>
        public bool Updating { get; set; }

        /// <summary>
        /// Update replaces each of the three picker lists with a new instance, so the setter raises
        /// a change notification on every load.
        /// </summary>
        private ObservableRangeCollection<PhraseItemModel> unavailableReasons;
        public ObservableRangeCollection<PhraseItemModel> UnavailableReasons
        {
            get { return unavailableReasons; }
            set
            {
                if (Equals(unavailableReasons, value))
                {
                    return;
                }

                unavailableReasons = value;
                OnPropertyChanged(Props.UnavailableReasons);
            }
        }

        private ObservableRangeCollection<PhraseItemModel> shiftTypes;
        public ObservableRangeCollection<PhraseItemModel> ShiftTypes
        {
            get { return shiftTypes; }
            set
            {
                if (Equals(shiftTypes, value))
                {
                    return;
                }

                shiftTypes = value;
                OnPropertyChanged(Props.ShiftTypes);
            }
        }

        private ObservableRangeCollection<PhraseItemModel> unavailableShiftTypes;
        public ObservableRangeCollection<PhraseItemModel> UnavailableShiftTypes
        {
            get { return unavailableShiftTypes; }
            set
            {
                if (Equals(unavailableShiftTypes, value))
                {
                    return;
                }

                unavailableShiftTypes = value;
                OnPropertyChanged(Props.UnavailableShiftTypes);
            }
        }
        #endregion

        #region Constructor
        public EmployeeLeaveEntryViewModel()
        {
            applicationContext = new ApplicationContext();

            Initialize();
        }

        public override void OnLoad()
        {
            base.OnLoad();

            LoadEmployeeLeaveEntryModel();
        }

        /// <summary>
        /// The dates are compared only after base validation passes. The lifted &lt; operator on
        /// DateTime? is false when either side is null. Example: start 10 March and finish 9 March
        /// fails; the same day on both passes, unless the finish carries an earlier time of day.
        /// </summary>
        public override bool Validate()
        {
            var valid = base.Validate();
            if(valid)
            {
                if (FinishDate.Value < StartDate.Value)
                {
                    valid = false;
                    SetMessage("Finish Date must be greater than or equal to Start Date.", true);
                }
            }

            return valid;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns while Busy is true, and offline it only sets a message. If Validate fails, Busy
        /// is never set and the validation messages stay on screen. The callback runs only on a
        /// successful save.
        /// </summary>
        public void SaveEmployeeLeave(Action callback)
        {
            ClearMessage();
            if (Busy) return;

            if (CrossConnectivity.Current.IsConnected)
            {
                if (Validate())
                {
                    Busy = true;

                    // GetData is reached only after Validate returns true. It reads every selected
                    // Value directly, including StartDate.Value.Value.
                    var model = GetData();
                    applicationContext.employeeController.SaveEmployeeLeave(model, (result, error) =>
                    {
                        // Busy is reset first, so both error returns below leave the view usable
                        // again.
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

                        callback();
                    });
                }
            }
            else
            {
                SetMessage(Constants.NoNetworkMessage, true);
            }
        }
        #endregion

        #region Private Methods
        private void Initialize()
        {
            // The shift pickers start enabled until a loaded or chosen unavailable shift type says
            // otherwise.
            EnableShiftType = true;

            UnavailableReason = new Validatable<PhraseItemModel>();
            UnavailableReason.ValidationRules.Add(new RequiredValidationRule<PhraseItemModel>
            {
                DataType = DataTypes.DropDownList,
                Error = "A Reason is required."
            });

            UnavailableShiftType = new Validatable<PhraseItemModel>();
            // The handler is skipped while Updating is true, so only a user's change applies the
            // day or night shift rule.
            UnavailableShiftType.OnValueChanged = () =>
            {
                if (!Updating) UnavailableShiftTypeChanged();
            };
            UnavailableShiftType.ValidationRules.Add(new RequiredValidationRule<PhraseItemModel>
            {
                DataType = DataTypes.DropDownList,
                Error = "Unavailable Shifts are required."
            });

            StartDate = new Validatable<DateTime?>();
            StartDate.Value = null;
            StartDate.ValidationRules.Add(new RequiredValidationRule<DateTime?>
            {
                DataType = DataTypes.Date,
                Error = "A Start Date is required."
            });

            StartShiftType = new Validatable<PhraseItemModel>();
            StartShiftType.ValidationRules.Add(new RequiredValidationRule<PhraseItemModel>
            {
                DataType = DataTypes.DropDownList,
                Error = "A Start Shift is required."
            });

            FinishDate = new Validatable<DateTime?>();
            FinishDate.ValidationRules.Add(new RequiredValidationRule<DateTime?>
            {
                DataType = DataTypes.Date,
                Error = "A Finish Date is required."
            });

            FinishShiftType = new Validatable<PhraseItemModel>();
            FinishShiftType.ValidationRules.Add(new RequiredValidationRule<PhraseItemModel>
            {
                DataType = DataTypes.DropDownList,
                Error = "A Finish Shift is required."
            });

            Comments = new Validatable<string>();
            Comments.ValidationRules.Add(new RequiredValidationRule<string>
            {
                DataType = DataTypes.Text,
                Error = "Comments required."
            });

            // Seven fields are registered with the base view model's Validatables list.
            // EnableShiftType and the picker lists are not.
            Validatables.Add(UnavailableReason);
            Validatables.Add(UnavailableShiftType);
            Validatables.Add(StartDate);
            Validatables.Add(StartShiftType);
            Validatables.Add(FinishDate);
            Validatables.Add(FinishShiftType);
            Validatables.Add(Comments);
        }
        
        /// <summary>
        /// Updating is set for the whole method so the handler on UnavailableShiftType stays quiet
        /// while the loaded values are applied.
        /// </summary>
        private void Update(EmployeeLeaveEntryModel model)
        {
            Updating = true;

            UnavailableReasons = new ObservableRangeCollection<PhraseItemModel>();
            UnavailableShiftTypes = new ObservableRangeCollection<PhraseItemModel>();
            ShiftTypes = new ObservableRangeCollection<PhraseItemModel>();

            // The pickers show lists built by ToCaptionedList(""). The selected values below are
            // looked up in the model's own lists instead. SingleOrDefault gives null when no item
            // has the stored id, or when the id is null, so that field then fails its required
            // rule on save.
            UnavailableReasons.ReplaceRange(model.UnavailableReasons.ToCaptionedList(""));
            ShiftTypes.ReplaceRange(model.ShiftTypes.ToCaptionedList(""));
            UnavailableShiftTypes.ReplaceRange(model.UnavailableShiftTypes.ToCaptionedList(""));

            UnavailableReason.Value = model.UnavailableReasons.SingleOrDefault(i => i.Id == model.UnavailableReasonId);
            UnavailableShiftType.Value = model.UnavailableShiftTypes.SingleOrDefault(i => i.Id == model.UnavailableShiftTypeId);

            StartDate.Value = model.StartDate;
            StartShiftType.Value = model.ShiftTypes.SingleOrDefault(i => i.Id == model.StartShiftTypeId);

            FinishDate.Value = model.FinishDate;
            FinishShiftType.Value = model.ShiftTypes.SingleOrDefault(i => i.Id == model.FinishShiftTypeId);
            
            Comments.Value = model.Comments;

            // GetHashCode on an enum value returns its underlying number, so this compares ids.
            // Example: no stored id, or the day-and-night id, enables the pickers. A day, night or
            // any other id disables them, whereas UnavailableShiftTypeChanged leaves them enabled
            // for ids it does not recognise.
            EnableShiftType = !model.UnavailableShiftTypeId.HasValue || model.UnavailableShiftTypeId.Value == RennoNia.Models.Enums.UnavailableShiftType.DayAndNightShift.GetHashCode();

            Updating = false;
        }

        /// <summary>
        /// Follows the same pattern as the save: it skips while Busy and only sets a message when
        /// offline. Busy is reset after the reply is handled, whether it succeeded or failed.
        /// </summary>
        private void LoadEmployeeLeaveEntryModel()
        {
            ClearMessage();
            if (Busy) return;

            if (CrossConnectivity.Current.IsConnected)
            {
                Busy = true;

                applicationContext.employeeController.EmployeeLeaveEntryModel(EmployeeUnavailableItem, (result, error) =>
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

                    Busy = false;
                });
            }
            else
            {
                SetMessage(Constants.NoNetworkMessage, true);
            }
        }

        private EmployeeLeaveRequest GetData()
        {
            var request = new EmployeeLeaveRequest();
            if (EmployeeUnavailableItem.HasValue())
            {
                request.EmployeeUnavailableId = EmployeeUnavailableItem.Id;
            }

            // The employee id is read from app settings. When it is empty, EmployeeId keeps its
            // default. Convert.ToInt32 throws FormatException if the stored text is not a number.
            var id = CrossSettings.Current.GetValueOrDefault(Constants.EmployeeIDKey, string.Empty);
            if(!string.IsNullOrEmpty(id))
            {
                request.EmployeeId = Convert.ToInt32(id);
            }

            // The narrowing conversions throw OverflowException for out-of-range ids. For example,
            // an id of 300 cannot become a byte.
            request.UnavailableReasonId = Convert.ToInt16(UnavailableReason.Value.Id);
            request.UnavailableShiftTypeId = Convert.ToByte(UnavailableShiftType.Value.Id);
            request.LeaveStartDate = StartDate.Value.Value.ToDateString();
            request.StartShiftTypeId = Convert.ToByte(StartShiftType.Value.Id);
            request.LeaveFinishDate = FinishDate.Value.Value.ToDateString();
            request.FinishShiftTypeId = Convert.ToByte(FinishShiftType.Value.Id);
            request.Comments = Comments.Value;

            return request;
        }

        /// <summary>
        /// A day shift sets both start and finish to the ShiftTypes item whose id matches
        /// ShiftType.Day, and disables the pickers; a night shift does the same with
        /// ShiftType.Night. A day-and-night shift, no selection (null never equals an int) or an
        /// unknown id re-enables the pickers and leaves their values unchanged. Each lookup gives
        /// null if ShiftTypes lacks that id.
        /// </summary>
        private void UnavailableShiftTypeChanged()
        {
            int? unavailableShiftId = null;
            if (UnavailableShiftType.Value != null)
            {
                unavailableShiftId = UnavailableShiftType.Value.Id;
            }

            var dayAndNightShiftId = RennoNia.Models.Enums.UnavailableShiftType.DayAndNightShift.GetHashCode();
            if (unavailableShiftId == dayAndNightShiftId)
            {
                EnableShiftType = true;
                return;
            }

            var dayShiftId = RennoNia.Models.Enums.UnavailableShiftType.DayShift.GetHashCode();
            if (unavailableShiftId == dayShiftId)
            {
                EnableShiftType = false;

                var dayShiftType = ShiftTypes.SingleOrDefault(st => st.Id == ShiftType.Day.GetHashCode());
                StartShiftType.Value = dayShiftType;
                FinishShiftType.Value = dayShiftType;

                return;
            }

            var nightShiftId = RennoNia.Models.Enums.UnavailableShiftType.NightShift.GetHashCode();
            if (unavailableShiftId == nightShiftId)
            {
                EnableShiftType = false;

                var nightShiftType = ShiftTypes.SingleOrDefault(st => st.Id == ShiftType.Night.GetHashCode());
                StartShiftType.Value = nightShiftType;
                FinishShiftType.Value = nightShiftType;

                return;
            }

            EnableShiftType = true;
        }
        #endregion
    }
}
