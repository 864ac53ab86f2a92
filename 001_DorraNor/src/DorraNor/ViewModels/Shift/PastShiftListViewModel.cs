/*
 * Shows past shifts one day at a time. Assigning a non-null ShiftDate starts the request for that
 * day, and the next-day and previous-day commands only change ShiftDate. The day's result replaces
 * the PastShifts contents. Busy allows one request at a time; when a request finishes and
 * ShiftDate no longer matches the day it asked for, the current day is requested again. OnLoad
 * fetches nothing, so the list stays empty until a date is assigned.
 */
namespace DorraNor.ViewModels.Shift
{
    using MvvmHelpers;
    using System;
    using System.Windows.Input;
    using Xamarin.Forms;
    using RennoNia.Models;
    using RennoNia.Models.Extensions;
    using RennoNia.Models.Shift;
    using DorraNor.ApplicationModule;
    using Plugin.Connectivity;

    public class PastShiftListViewModel : ViewModelBase
    {
        #region variables
        /// <summary>
        /// Holds the date without firing anything; the ShiftDate setter is what starts a fetch.
        /// </summary>
        private DateTime? shiftDate;
        private ObservableRangeCollection<PastShiftItem> _PastShifts;
        private ICommand _NextShiftDateCommand;
        private ICommand _PreviousShiftDateCommand;

        private readonly ApplicationContext applicationContext;
        #endregion

        #region objects
        public ObservableRangeCollection<PastShiftItem> PastShifts
        {
            get => this._PastShifts;
            set
            {
                if (Equals(_PastShifts, value))
                {
                    return;
                }

                _PastShifts = value;
                RaisePropertyChanged(BindablePropertyChange.PastShifts);
            }
        }

        public DateTime? ShiftDate
        {
            get => this.shiftDate;
            set
            {
                // Assigning the same date again neither notifies nor fetches.
                if (Equals(shiftDate, value))
                {
                    return;
                }

                shiftDate = value;
                RaisePropertyChanged(BindablePropertyChange.ShiftDate);

                // Setting null only notifies. No request is made, and the list keeps its last
                // contents.
                if (value != null)
                {
                    this.GetPastShifts();
                }
            }
        }

        public ICommand NextShiftDateCommand
        {
            get => this._NextShiftDateCommand;
            set
            {
                if (Equals(_NextShiftDateCommand, value))
                {
                    return;
                }

                _NextShiftDateCommand = value;
                RaisePropertyChanged(BindablePropertyChange.NextShiftDateCommand);
            }
        }

        public ICommand PreviousShiftDateCommand
        {
            get => this._PreviousShiftDateCommand;
            set
            {
                if (Equals(_PreviousShiftDateCommand, value))
                {
                    return;
                }

                _PreviousShiftDateCommand = value;
                RaisePropertyChanged(BindablePropertyChange.PreviousShiftDateCommand);
            }
        }
        #endregion

        #region constructors
        public PastShiftListViewModel()
        {
            this.applicationContext = new ApplicationContext();
            this.Initialize();
        }
        #endregion

        #region methods

        public override void OnLoad()
        {
            // Does not load anything, because fetching is driven by ShiftDate being assigned.
            base.OnLoad();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }

        private void Initialize()
        {
            this.PastShifts = new ObservableRangeCollection<PastShiftItem>();
            this.RegisterCommands();
        }

        private void GetPastShifts()
        {
            this.ClearMessage();
            // While a request is running, a new date only updates ShiftDate, and the check in the
            // callback then picks it up.
            if (this.Busy)
            {
                return;
            }

            if (CrossConnectivity.Current.IsConnected)
            {
                if (this.ShiftDate != null)
                {
                    // Only days strictly before today are accepted, so today or a future day is
                    // refused with a message.
                    if(this.ShiftDate.Value < DateTime.Now.Date)
                    {
                        this.Busy = true;
                        PastShiftListRequest parameter = new PastShiftListRequest();
                        // The date text sent here is also what the callback compares against the
                        // current ShiftDate.
                        parameter.ShiftDate = this.ShiftDate.ToDateString();

                        this.applicationContext.shiftController.PastShiftList(parameter, (result, error) =>
                        {
                            if (!string.IsNullOrEmpty(error))
                            {
                                this.SetMessage(error, true);
                            }
                            else
                            {
                                if (!result.IsSuccess)
                                {
                                    this.SetMessage(result.ScriptException.Message, true);
                                }
                                else
                                {
                                    PastShiftListModel model = result.Model;
                                    // The server's items are used directly as rows, with no
                                    // wrapping view model.
                                    this.PastShifts.ReplaceRange(model.PastShifts);
                                }
                            }
                            // Reached on every result, so Busy is released whether the request
                            // succeeded or failed. A day picked while it ran is requested now.
                            this.Busy = false;
                            // Example: a request goes out for the 10th, and the user steps back to
                            // the 9th while it runs. The texts now differ, so the 9th is requested
                            // next.
                            if (parameter.ShiftDate != this.ShiftDate.ToDateString())
                            {
                                this.GetPastShifts();
                            }
                        });
                    }
                    else
                    {
                        this.SetMessage("Invalid shift date. Please select a valid shift date in past.", true);
                    }
                }
                else
                {
                    this.SetMessage("Invalid shift date. Please select a valid shift date in past.", true);
                }
            }
            else
            {
                this.SetMessage("Network connection required.", true);
            }
        }
        #endregion

        #region events
        private void RegisterCommands()
        {
            this.NextShiftDateCommand = new Command(() =>
           {
               if(this.ShiftDate != null)
               {
                   // Example: if ShiftDate is yesterday, yesterday plus one is today, which is not
                   // before today, so the date does not move. This matches the rule in
                   // GetPastShifts.
                   if(this.ShiftDate.Value.AddDays(1) < DateTime.Now.Date)
                   {
                       this.ShiftDate = this.ShiftDate.Value.AddDays(1);
                   }
               }
           });

            this.PreviousShiftDateCommand = new Command(() =>
            {
                if (this.ShiftDate != null)
                {
                    // There is no lower bound. Each step back assigns an earlier day, and that
                    // day's fetch is started by the setter.
                    this.ShiftDate = this.ShiftDate.Value.AddDays(-1);
                }
            });
        }
        #endregion
    }
}
