/*
 * Shows the leave entries of the employee whose ID is stored in app settings, and lets one of them
 * be deleted. OnLoad calls LoadLeaves, which sends that ID to the employee controller and replaces
 * the contents of Leaves when the call succeeds. DeleteLeaveRequest finds the entry by ID in the
 * loaded list, asks the controller to delete it, and removes it locally only when the server
 * reports success. Both calls share the Busy flag, so while one request is outstanding the other
 * returns without doing anything. Both report errors through SetMessage.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using MvvmHelpers;
using Plugin.Connectivity;
using Plugin.Settings;
using RennoNia.Models.Core;
using RennoNia.Models.Enums;
using RennoNia.Models.Employee;
using RennoNia.Models;
using DorraNor.ApplicationModule;

namespace DorraNor.ViewModels.Employee
{
    public class EmployeeLeaveListViewModel : ViewModelBase
    {
        /// <summary>
        /// A single context per view model instance; both server calls go through its
        /// employeeController.
        /// </summary>
        private readonly ApplicationContext applicationContext;

        private ObservableRangeCollection<EmployeeLeaveItem> _leaves;
        public ObservableRangeCollection<EmployeeLeaveItem> Leaves
        {
            get => _leaves;
            set
            {
                if (Equals(_leaves, value)) return;
                _leaves = value;
                OnPropertyChanged();
            }
        }

        public EmployeeLeaveListViewModel()
        {
            // Initialize runs here so Leaves is already an empty, non-null collection before any
            // callback calls Remove or ReplaceRange on it.
            applicationContext = new ApplicationContext();
            Initialize();
        }

        public override void OnLoad()
        {
            base.OnLoad();

            // The list is fetched each time OnLoad runs, so it is refreshed rather than kept from
            // an earlier load.
            LoadLeaves();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }

        // Public method
        public void DeleteLeaveRequest(int employeeUnavailableId)
        {
            // Any shown message is cleared even when the call then returns because Busy is set.
            ClearMessage();
            if (Busy) return;

            if (CrossConnectivity.Current.IsConnected)
            {
                // SingleOrDefault gives null when no loaded entry has this ID; then nothing is
                // sent and no message is shown. It throws if two entries share the ID.
                var leaveRequest = Leaves.SingleOrDefault(l => l.EmployeeUnavailableId == employeeUnavailableId);
                if (leaveRequest != null)
                {
                    Busy = true;
                    // The controller receives the whole item taken from the list, not only the ID.
                    applicationContext.employeeController.DeleteEmployeeLeave(leaveRequest.EmployeeUnavailableItem, (result, error) => {
                        if (!string.IsNullOrEmpty(error))
                        {
                            // A non-empty error string means the call itself failed, and result is
                            // not read in that case.
                            SetMessage(error, true);
                        }
                        else
                        {
                            if (result.IsSuccess)
                            {
                                // Removing only after success keeps the list in step with the
                                // server without a reload.
                                Leaves.Remove(leaveRequest);
                            }
                            else
                            {
                                SetMessage(result.ScriptException.Message, true);
                            }
                        }
                        // Busy is reset on every path of the callback, so later calls are not
                        // blocked.
                        Busy = false;
                    });
                }
            }
            else
            {
                SetMessage(Constants.NoNetworkMessage, true);
            }
        }

        // Private methods
        private void Initialize()
        {
            Leaves = new ObservableRangeCollection<EmployeeLeaveItem>();
        }

        // Call server
        private void LoadLeaves()
        {
            ClearMessage();
            if (Busy) return;

            if (CrossConnectivity.Current.IsConnected)
            {
                // A missing setting yields an empty string, which leads to the Invalid Employee
                // message without any server call.
                var employeeId = CrossSettings.Current.GetValueOrDefault(Constants.EmployeeIDKey, string.Empty);
                if (!string.IsNullOrEmpty(employeeId))
                {
                    Busy = true;
                    // The request names the employee entity and the numeric ID, converted from the
                    // stored string; for example "42" becomes 42.
                    var item = new LinkedItem
                    {
                        Entity = Entities.Employee.ToString(),
                        Id = Convert.ToInt32(employeeId)
                    };
                    applicationContext.employeeController.EmployeeLeaveItems(item, (result, error) => {
                        if (!string.IsNullOrEmpty(error))
                        {
                            SetMessage(error, true);
                        }
                        else
                        {
                            if (result.IsSuccess)
                            {
                                // ReplaceRange swaps the contents in place, so bindings keep the
                                // same collection object.
                                Leaves.ReplaceRange(result.Model);
                            }
                            else
                            {
                                SetMessage(result.ScriptException.Message, true);
                            }
                        }
                        // Loaded is set whether the fetch succeeded or failed: it marks that a
                        // response arrived, not that data is present.
                        Loaded = true;
                        Busy = false;
                    });
                }
                else
                {
                    SetMessage("Invalid Employee.", true);
                }
            }
            else
            {
                SetMessage(Constants.NoNetworkMessage, true);
            }
        }
    }
}
