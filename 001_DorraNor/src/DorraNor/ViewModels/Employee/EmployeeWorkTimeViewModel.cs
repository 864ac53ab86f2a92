/*
 * Fetches an employee's recorded work times for one shift date and lets the user step that date
 * forwards and backwards. Setting ShiftDate to a non-null value triggers GetEmployeeWorkTimes.
 * That method accepts only dates before today, sends the date as a string through the employee
 * controller, and replaces EmployeeWorkTimes with the returned items. The Next and Previous
 * commands only change ShiftDate, so they use the same fetch path. The Busy flag allows one fetch
 * at a time, and when a fetch ends its callback fetches again if ShiftDate has moved since the
 * request was built.
 */
using System;
using Xamarin.Forms;
using System.Windows.Input;
using MvvmHelpers;
using Plugin.Connectivity;
using RennoNia.Models.Employee;
using RennoNia.Models.Extensions;
using DorraNor.ApplicationModule;

namespace DorraNor.ViewModels.Employee
{
    /// <summary>
    /// ViewModel for employee work time.
    /// </summary>
    public class EmployeeWorkTimeViewModel : ViewModelBase
    {
        private readonly ApplicationContext applicationContext;

        /// <summary>
        /// Backing field for ShiftDate; null means no date is chosen and nothing is fetched.
        /// </summary>
        private DateTime? shiftDate;

        private ObservableRangeCollection<EmployeeWorkTimeItem> _employeeWorkTimes;
        public ObservableRangeCollection<EmployeeWorkTimeItem> EmployeeWorkTimes
        {
            get => _employeeWorkTimes;
            set
            {
                if (Equals(_employeeWorkTimes, value)) return;
                _employeeWorkTimes = value;
                OnPropertyChanged();
            }
        }

        public DateTime? ShiftDate
        {
            get => shiftDate;
            set
            {
                if (Equals(shiftDate, value)) return;
                shiftDate = value;
                OnPropertyChanged();
                // Clearing the date neither fetches nor empties the list, so the previous results
                // stay shown.
                if (value != null)
                {
                    GetEmployeeWorkTimes();
                }
            }
        }

        private ICommand _nextShiftDateCommand;
        public ICommand NextShiftDateCommand
        {
            get => _nextShiftDateCommand;
            set
            {
                if (Equals(_nextShiftDateCommand, value)) return;
                _nextShiftDateCommand = value;
                OnPropertyChanged();
            }
        }

        private ICommand _previousShiftDateCommand;
        public ICommand PreviousShiftDateCommand
        {
            get => _previousShiftDateCommand;
            set
            {
                if (Equals(_previousShiftDateCommand, value)) return;
                _previousShiftDateCommand = value;
                OnPropertyChanged();
            }
        }

        public EmployeeWorkTimeViewModel()
        {
            applicationContext = new ApplicationContext();
            Initialize();
        }

        public override void OnLoad()
        {
            base.OnLoad();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }

        // Private methods
        private void Initialize()
        {
            EmployeeWorkTimes = new ObservableRangeCollection<EmployeeWorkTimeItem>();
            RegisterCommands();
            // shiftDate is already null here, so the setter returns at its equality check: no
            // notification and no fetch happen during construction.
            ShiftDate = null;
        }

        // Call server
        private void GetEmployeeWorkTimes()
        {
            ClearMessage();
            // If a fetch is running, a date change made meanwhile is requested when it ends.
            if (Busy) return;

            if (CrossConnectivity.Current.IsConnected)
            {
                if (ShiftDate != null)
                {
                    // Only dates strictly before today pass. For example, with ShiftDate set to
                    // today, the invalid-date message below is shown.
                    if (ShiftDate.Value < DateTime.Now.Date)
                    {
                        Busy = true;
                        // The request keeps the date string it was built with, and the callback
                        // compares that string against the current ShiftDate.
                        var request = new EmployeeWorkTimeRequest
                        {
                            WorkDate = ShiftDate.ToDateString()
                        };
                        applicationContext.employeeController.EmployeeWorkTimes(request, (result, error) => {
                            if (!string.IsNullOrEmpty(error))
                            {
                                SetMessage(error, true);
                            }
                            else
                            {
                                if (result.IsSuccess)
                                {
                                    EmployeeWorkTimes.ReplaceRange(result.Model.EmployeeWorkTimeItems);
                                }
                                else
                                {
                                    SetMessage(result.ScriptException.Message, true);
                                }
                            }

                            Busy = false;
                            // Example: a fetch for day D is running and Previous is tapped twice.
                            // Both setter calls return on Busy and ShiftDate ends at D-2, so this
                            // comparison starts a single fetch for D-2 and skips D-1. Busy must be
                            // cleared on the line above first, or the repeat call would return at
                            // once.
                            if (request.WorkDate != ShiftDate.ToDateString()) GetEmployeeWorkTimes();
                        });
                        // Returning skips the message below, which is reached when ShiftDate is
                        // null or not in the past.
                        return;
                    }
                }
                SetMessage("Invalid date. Please select a valid date in past.", true);
            }
            else
            {
                SetMessage("Network connection required.", true);
            }
        }

        // Commands
        private void RegisterCommands()
        {
            NextShiftDateCommand = new Command(() =>
            {
                // With no date set, both commands do nothing; a date has to be set by other means
                // before stepping.
                if (ShiftDate != null)
                {
                    // Moves forward only while the next day is still before today. With today T, a
                    // date of T-2 moves to T-1; from T-1 the next day is T, which is not before T,
                    // so nothing changes.
                    if (ShiftDate.Value.AddDays(1) < DateTime.Now.Date)
                    {
                        ShiftDate = ShiftDate.Value.AddDays(1);
                    }
                }
            });

            PreviousShiftDateCommand = new Command(() =>
            {
                if (ShiftDate != null)
                {
                    // There is no lower bound here; any earlier day also passes the past-date
                    // check in GetEmployeeWorkTimes.
                    ShiftDate = ShiftDate.Value.AddDays(-1);
                }
            });

        }
    }
}
