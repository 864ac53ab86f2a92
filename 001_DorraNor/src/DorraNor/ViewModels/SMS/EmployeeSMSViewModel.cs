/*
 * Loads the employee's messages into a bindable collection through the application context's SMS
 * controller. Two entry points share one loader: GetEmployeeSMSModel guards with Busy and passes a
 * callback that clears it, while the refresh command ignores Busy and passes one that clears
 * Refreshing instead. Both clear the message first and, when offline, show the no-network message
 * without calling the controller. The employee id is read from stored settings, and a successful
 * result replaces the whole collection at once.
 */
namespace DorraNor.ViewModels.SMS
{
    using System;
    using System.Windows.Input;
    using MvvmHelpers;
    using Plugin.Connectivity;
    using Plugin.Settings;
    using Xamarin.Forms;
    using RennoNia.Models.SMS;
    using DorraNor.ApplicationModule;

    /// <summary>
    /// Screen model for the messages sent to the employee, loaded when the page appears and by
    /// pull-to-refresh.
    /// </summary>
    public class EmployeeSMSViewModel : ViewModelBase
    {
        #region variables
        private ObservableRangeCollection<SMSItem> _SMSes;
        private ICommand _RefreshSMSesCommand;

        /// <summary>
        /// Created by this view model's constructor; its smsController performs the request.
        /// </summary>
        private readonly ApplicationContext applicationContext;
        #endregion

        #region objects
        public ObservableRangeCollection<SMSItem> SMSes
        {
            get => this._SMSes;
            set
            {
                // Equals covers same instance and both null, so setting the current value raises
                // nothing.
                if (Equals(_SMSes, value))
                {
                    return;
                }

                _SMSes = value;
                RaisePropertyChanged(nameof(SMSes));
            }
        }

        public ICommand RefreshSMSesCommand
        {
            get => this._RefreshSMSesCommand;
            set
            {
                if (Equals(_RefreshSMSesCommand, value))
                {
                    return;
                }

                _RefreshSMSesCommand = value;
                RaisePropertyChanged(nameof(RefreshSMSesCommand));
            }
        }
        #endregion

        #region constructors
        public EmployeeSMSViewModel()
        {
            this.applicationContext = new ApplicationContext();
            // Created once here and then refilled in place, so the bound list keeps the same
            // instance.
            this.SMSes = new ObservableRangeCollection<SMSItem>();
            this.RefreshSMSesCommand = new Command(this.RefreshSMSes);
        }
        #endregion

        #region methods
        public void GetEmployeeSMSModel()
        {
            this.ClearMessage();
            // A load already running returns here so two loads can't overlap; the message is
            // cleared regardless.
            if (this.Busy)
            {
                return;
            }

            if (CrossConnectivity.Current.IsConnected)
            {
                this.Busy = true;
                // Busy is cleared only by this callback, so it stays true until the controller
                // answers.
                this.GetEmployeeSMSes(() => this.Busy = false);
            }
            else
            {
                this.SetMessage(Constants.NoNetworkMessage, true);
            }
        }

        /// <summary>
        /// Used by pull-to-refresh: tracks Refreshing instead of Busy and resets it on every path.
        /// </summary>
        private void RefreshSMSes()
        {
            this.ClearMessage();

            if (CrossConnectivity.Current.IsConnected)
            {
                this.GetEmployeeSMSes(() => this.Refreshing = false);
            }
            else
            {
                // No request is made offline, so Refreshing has to be reset here or the spinner
                // would keep turning.
                this.Refreshing = false;
                this.SetMessage(Constants.NoNetworkMessage, true);
            }
        }

        private void GetEmployeeSMSes(Action done)
        {
            // A missing setting gives "0", so the request goes out with employee id 0; the stored
            // text must be an integer for Convert.ToInt32 to succeed.
            var request = new EmployeeSMSRequest
            {
                EmployeeId = Convert.ToInt32(CrossSettings.Current.GetValueOrDefault(Constants.EmployeeIDKey, "0"))
            };

            this.applicationContext.smsController.GetEmployeeSMSes(request, (result, error) =>
            {
                // Checked in order: a transport error string first, then a script failure, and
                // only then is the model read.
                if (!string.IsNullOrEmpty(error))
                {
                    this.SetMessage(error, true);
                }
                else if (!result.IsSuccess)
                {
                    this.SetMessage(result.ScriptException.Message, true);
                }
                else
                {
                    // ReplaceRange swaps all items for the new list with one collection
                    // notification rather than one per item.
                    this.SMSes.ReplaceRange(result.Model.SMSes);
                }
                // Runs after each of the three branches, so the flag passed in is reset once the
                // controller answers.
                done();
            });
        }
        #endregion
    }
}
