/*
 * Loads the shifts linked to one shift-employee record, chosen by ShiftEmployeeId, and shows them
 * as LinkedShiftItemViewModel rows. OnLoad calls the public GetLinkedShifts, which is guarded by
 * Busy. The refresh command runs RefreshLinkedShifts, which clears Refreshing. Both share the
 * private GetLinkedShifts(callback), which reports every failure as a message and passes null, and
 * a null result leaves the list as it is. UpdateLinkedShifts rebuilds the rows and replaces the
 * collection contents in one call.
 */
namespace DorraNor.ViewModels.Shift
{
    using MvvmHelpers;
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Xamarin.Forms;
    using Plugin.Connectivity;
    using RennoNia.Models;
    using RennoNia.Models.Extensions;
    using RennoNia.Models.Shift;
    using DorraNor.ApplicationModule;

    public class LinkedShiftListViewModel : ViewModelBase
    {
        /// <summary>
        /// Must be set before OnLoad, because the request reads it. If it is never set, the default
        /// 0 is sent.
        /// </summary>
        public int ShiftEmployeeId;

        #region variables
        private ObservableRangeCollection<LinkedShiftItemViewModel> _LinkedShifts;
        private ICommand _RefreshLinkedShiftsCommand;

        /// <summary>
        /// Created in the constructor and used only for the linked-shift list request.
        /// </summary>
        private readonly ApplicationContext applicationContext;
        #endregion

        #region objects
        public ObservableRangeCollection<LinkedShiftItemViewModel> LinkedShifts
        {
            get => this._LinkedShifts;
            set
            {
                if (Equals(_LinkedShifts, value))
                {
                    return;
                }

                _LinkedShifts = value;
                RaisePropertyChanged(BindablePropertyChange.LinkedShifts);
            }
        }

        public ICommand RefreshLinkedShiftsCommand
        {
            get => this._RefreshLinkedShiftsCommand;
            set
            {
                if (Equals(_RefreshLinkedShiftsCommand, value))
                {
                    return;
                }

                _RefreshLinkedShiftsCommand = value;
                RaisePropertyChanged(BindablePropertyChange.RefreshLinkedShiftsCommand);
            }
        }
        #endregion

        #region constructors
        public LinkedShiftListViewModel()
        {
            this.applicationContext = new ApplicationContext();
            this.Initialize();
        }
        #endregion

        #region methods

        public override void OnLoad()
        {
            base.OnLoad();
            // Requests the list on each load, using whatever ShiftEmployeeId holds at that moment.
            this.GetLinkedShifts();
        }

        public override void OnUnload()
        {
            base.OnUnload();
        }

        private void Initialize()
        {
            this.LinkedShifts = new ObservableRangeCollection<LinkedShiftItemViewModel>();
            this.Refreshing = false;
            this.RegisterCommands();
        }

        public void GetLinkedShifts()
        {
            this.ClearMessage();
            // A second call while a request is in flight is dropped; the message has already been
            // cleared by then.
            if (this.Busy)
            {
                return;
            }

            // When offline, Busy is left false, so the next load can try again.
            if (CrossConnectivity.Current.IsConnected)
            {
                this.Busy = true;
                this.GetLinkedShifts((model) =>
                {
                    // A null result means failure, so the existing rows stay. Busy is cleared on
                    // both outcomes.
                    if (model != null)
                    {
                        this.UpdateLinkedShifts(model);
                    }
                    this.Busy = false;
                });
            }
            else
            {
                this.SetMessage("Network connection required.", true);
            }
        }

        private void GetLinkedShifts(Action<LinkedShiftListModel> callback)
        {
            LinkedShiftListRequest parameter = new LinkedShiftListRequest();
            parameter.ShiftEmployeeId = this.ShiftEmployeeId;

            this.applicationContext.shiftController.GetLinkedShiftList(parameter, (result, error) =>
            {
                // All errors here are shown as they come. This list has no filter for connection
                // codes.
                if (!string.IsNullOrEmpty(error))
                {
                    this.SetMessage(error, true);
                    callback.Invoke(null);
                    return;
                }

                if (!result.IsSuccess)
                {
                    this.SetMessage(result.ScriptException.Message, true);
                    callback.Invoke(null);
                    return;
                }
                callback.Invoke(result.Model);
            });
        }

        private void UpdateLinkedShifts(LinkedShiftListModel model)
        {
            List<LinkedShiftItemViewModel> linkedShiftItemViewModels = new List<LinkedShiftItemViewModel>();
            // Each server item gets its own new row view model, filled in by Update.
            foreach (var linkedShiftModel in model.LinkedShifts)
            {
                LinkedShiftItemViewModel linkedShiftItemViewModel = new LinkedShiftItemViewModel();
                linkedShiftItemViewModel.Update(linkedShiftModel);
                linkedShiftItemViewModels.Add(linkedShiftItemViewModel);
            }
            // Replaces the contents of the existing collection, so the bound list stays attached.
            // Unlike the shift list, no empty-list message is set here.
            this.LinkedShifts.ReplaceRange(linkedShiftItemViewModels);
        }

        /// <summary>
        /// Does not check or set Busy, and sets Refreshing back to false on both the online and
        /// offline paths.
        /// </summary>
        private void RefreshLinkedShifts()
        {
            this.ClearMessage();

            if (CrossConnectivity.Current.IsConnected)
            {
                this.GetLinkedShifts((model) =>
                {
                    if (model != null)
                    {
                        this.UpdateLinkedShifts(model);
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
        #endregion

        #region events
        private void RegisterCommands()
        {
            this.RefreshLinkedShiftsCommand = new Command(this.RefreshLinkedShifts);
        }
        #endregion
    }
}
