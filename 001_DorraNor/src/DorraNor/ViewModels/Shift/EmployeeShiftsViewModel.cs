/*
 * Loads the employee's shift list from the shift controller and shows it as ShiftEmployeeViewModel
 * rows, with a message when the list comes back empty. There are two ways in: OnLoad calls the
 * public GetShifts, which is guarded by Busy, and the refresh command runs RefreshShifts, which
 * ends by clearing Refreshing. Both go through the private GetShifts(callback). That method turns
 * a transport or server failure into a message and a null result, and a null result leaves the
 * current list untouched. UpdateShifts rebuilds the rows and replaces the collection contents in
 * one step. SetBadgeNumber works out from the loaded rows how many shifts still need attention and
 * passes that count to the push notification service.
 */
namespace DorraNor.ViewModels.Shift
{
    using MvvmHelpers;
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Xamarin.Forms;
    using Plugin.Connectivity;
    using RennoNia.Models;
    using RennoNia.Models.Extensions;
    using RennoNia.Models.Shift;
    using DorraNor.ApplicationModule;
    using DorraNor.Notifications;

    public class EmployeeShiftsViewModel : ViewModelBase
    {
        #region variables
        /// <summary>
        /// The collection instance is created once in Initialize and then refilled with
        /// ReplaceRange, so bindings keep pointing at the same object.
        /// </summary>
        private ObservableRangeCollection<ShiftEmployeeViewModel> _Shifts;
        private string _NoShiftMessage;
        private ICommand _RefreshShiftsCommand;
        private ICommand _ToggleShiftExpandedCommand;

        /// <summary>
        /// Created once in the constructor and handed to every ShiftEmployeeViewModel row, so the
        /// rows make their calls through the same context as this list.
        /// </summary>
        private readonly ApplicationContext applicationContext;
        #endregion

        #region objects
        public ObservableRangeCollection<ShiftEmployeeViewModel> Shifts
        {
            get => this._Shifts;
            set
            {
                if (Equals(_Shifts, value))
                {
                    return;
                }

                _Shifts = value;
                RaisePropertyChanged(BindablePropertyChange.Shifts);
            }
        }

        public string NoShiftMessage
        {
            get => this._NoShiftMessage;
            set
            {
                // An ordinal comparison means only an exact text change raises a notification.
                if (string.Equals(_NoShiftMessage, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _NoShiftMessage = value;
                RaisePropertyChanged(BindablePropertyChange.NoShiftMessage);
            }
        }

        public ICommand RefreshShiftsCommand
        {
            get => this._RefreshShiftsCommand;
            set
            {
                if (Equals(_RefreshShiftsCommand, value))
                {
                    return;
                }

                _RefreshShiftsCommand = value;
                RaisePropertyChanged(BindablePropertyChange.RefreshShiftsCommand);
            }
        }

        public ICommand ToggleShiftExpandedCommand
        {
            get => this._ToggleShiftExpandedCommand;
            set
            {
                if (Equals(_ToggleShiftExpandedCommand, value))
                {
                    return;
                }

                _ToggleShiftExpandedCommand = value;
                RaisePropertyChanged(BindablePropertyChange.ToggleShiftExpandedCommand);
            }
        }
        #endregion

        #region constructors
        public EmployeeShiftsViewModel()
        {
            this.applicationContext = new ApplicationContext();
            this.Initialize();
        }
        #endregion

        #region methods

        public override void OnLoad()
        {
            base.OnLoad();
            // Fetches again each time the view loads, so returning to the page reloads the list.
            this.GetShifts();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }

        private void Initialize()
        {
            this.Shifts = new ObservableRangeCollection<ShiftEmployeeViewModel>();
            this.Refreshing = false;
            this.RegisterCommands();
        }

        public void GetShifts()
        {
            // The message is cleared before the Busy check, so even a call that is dropped still
            // removes the old message.
            this.ClearMessage();
            // If a fetch is already in flight, this call is ignored rather than queued.
            if (this.Busy)
            {
                return;
            }

            // When offline, Busy is never set, and the list keeps whatever it held before.
            if (CrossConnectivity.Current.IsConnected)
            {
                this.Busy = true;
                this.GetShifts((shifts) =>
                {
                    // A null result means the request failed and its message has already been set,
                    // so the old rows stay on screen; Busy is released on both outcomes.
                    if (shifts != null)
                    {
                        this.UpdateShifts(shifts);
                    }
                    this.Busy = false;
                });
            }
            else
            {
                this.SetMessage("Network connection required.", true);
            }
        }

        /// <summary>
        /// The three counts do not overlap: new shifts, answered shifts not yet acknowledged, and
        /// cancellations not yet acknowledged.
        /// </summary>
        public void SetBadgeNumber()
        {
            // Example: one unanswered shift, one declined shift with Acknowledged false, and one
            // cancelled shift with Acknowledged true count as 1 + 1 + 0 = 2. Acknowledged is not
            // checked for new shifts, so every unanswered shift that is not cancelled is counted.
            var countOfNewShift = this.Shifts.Count(s => s.Cancelled == false && s.Confirmed == false && s.Declined == false);
            var countOfUnAcknowledgedShift = this.Shifts.Count(s => s.Cancelled == false && (s.Confirmed == true || s.Declined == true) && s.Acknowledged == false);
            var countOfUnAcknowledgedShiftCancellation = this.Shifts.Count(s => s.Cancelled == true && s.Acknowledged == false);
            var totalUnacknowledgedShift = countOfNewShift + countOfUnAcknowledgedShift + countOfUnAcknowledgedShiftCancellation;

            // The platform implementation is resolved through DependencyService on every call.
            var pushNotificationService = DependencyService.Get<IPushNotificationService>();
            pushNotificationService.SetBadgeNumber(totalUnacknowledgedShift);
        }

        private void GetShifts(Action<List<ShiftEmployeeModel>> callback)
        {
            ShiftEmployeeRequest parameter = new ShiftEmployeeRequest();
            // The request is keyed to today's local date in the shared international format, with
            // future shifts included and linked shifts excluded.
            parameter.RequestedDate = DateTime.Now.Date.ToDateString(Constants.InternationalDateFormat);
            parameter.IncludeFutureShifts = true;
            parameter.ExcludeLinkedShifts = true;

            this.applicationContext.shiftController.GetShifts(parameter, (result, error) =>
            {
                // A transport-level error string is handled first. Messages that match one of the
                // listed connection codes are not shown, but the callback still receives null.
                if (!string.IsNullOrEmpty(error))
                {
                    if(!this.IsiOSBackgroundConnectionError(error))
                    {
                        this.SetMessage(error, true);
                    }
                    callback.Invoke(null);
                    return;
                }

                // The server answered but reported a failure. Its ScriptException message is
                // filtered the same way as a transport error.
                if (!result.IsSuccess)
                {
                    if(!this.IsiOSBackgroundConnectionError(result.ScriptException.Message))
                    {
                        this.SetMessage(result.ScriptException.Message, true);
                    }
                    callback.Invoke(null);
                    return;
                }
                callback.Invoke(result.Model);
            });
        }

        private void UpdateShifts(List<ShiftEmployeeModel> shiftEmployeeModels)
        {
            // The rows are built into a separate list so that ReplaceRange swaps the whole set at
            // once instead of adding them one at a time.
            List<ShiftEmployeeViewModel> shiftEmployeeViewModels = new List<ShiftEmployeeViewModel>();
            foreach (var model in shiftEmployeeModels)
            {
                ShiftEmployeeViewModel shiftEmployeeViewModel = new ShiftEmployeeViewModel(this.applicationContext, this);
                shiftEmployeeViewModel.Update(model);
                shiftEmployeeViewModels.Add(shiftEmployeeViewModel);
            }
            this.Shifts.ReplaceRange(shiftEmployeeViewModels);
            // An empty result sets the "no pending shifts" text, and any other result clears it to
            // an empty string.
            this.NoShiftMessage = shiftEmployeeViewModels.Any() ? string.Empty : "You have no pending shifts.";
        }

        /// <summary>
        /// Unlike GetShifts, this path neither checks nor sets Busy. Refreshing is set back to
        /// false on every outcome, including offline.
        /// </summary>
        private void RefreshShifts()
        {
            this.ClearMessage();

            if (CrossConnectivity.Current.IsConnected)
            {
                this.GetShifts((shifts) =>
                {
                    if (shifts != null)
                    {
                        this.UpdateShifts(shifts);
                    }

                    this.Refreshing = false;
                });
            }
            else
            {
                this.Refreshing = false;
                this.SetMessage(DorraNor.Constants.NoNetworkMessage, true);
            }
        }

        /// <summary>
        /// The message is lowercased before the substring test, so "Code=-1005" and "code=-1005"
        /// both match. A null or empty message returns false.
        /// </summary>
        private bool IsiOSBackgroundConnectionError(string message)
        {
            if(!string.IsNullOrEmpty(message))
            {
                message = message.ToLower();
                if(message.Contains("code=53") || message.Contains("code=-1003") || message.Contains("code=-1005"))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region events
        private void RegisterCommands()
        {
            // A command without a parameter, bound to the list's pull-to-refresh.
            this.RefreshShiftsCommand = new Command(this.RefreshShifts);
            // A tap on the row outside its header (which toggles itself) opens or closes it.
            this.ToggleShiftExpandedCommand = new Command<ShiftEmployeeViewModel>((shift) => shift.IsExpanded = !shift.IsExpanded);
        }
        #endregion
    }
}
