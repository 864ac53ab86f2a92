/*
 * Turns a ShiftEmployeeModel into display text for a shift list row and a crew row, and sends the
 * employee's confirm or decline to the shift controller. The row's commands only post
 * MessagingCenter messages with the row as sender; the sending is done by the public
 * ConfirmShiftEmployee and DeclineShiftEmployee methods. Sending uses the owning
 * EmployeeShiftsViewModel for busy state and messages, so it needs the two-argument constructor.
 * Changing Confirmed or Declined also announces NewShift, which is computed from them.
 */
namespace DorraNor.ViewModels.Shift
{
    using System;
    using System.Globalization;
    using System.Windows.Input;
    using Xamarin.Forms;
    using Plugin.Connectivity;
    using RennoNia.Models;
    using RennoNia.Models.Enums;
    using RennoNia.Models.Extensions;
    using RennoNia.Models.Shift;
    using DorraNor.ApplicationModule;

    /// <summary>
    /// One employee's place on a shift: a row of the shift list (confirm, decline, open) or of
    /// the crew list of shift details. Filled from a ShiftEmployeeModel by Update.
    /// </summary>
    public class ShiftEmployeeViewModel : ViewModelBase
    {
        #region variables
        private bool _Confirmed;
        private bool _Declined;
        private bool _Acknowledged;
        private bool _IsExpanded;

        /// <summary>
        /// Both stay null when the parameterless constructor is used, yet AnswerShift reads them.
        /// </summary>
        private readonly ApplicationContext applicationContext;
        private readonly EmployeeShiftsViewModel employeeShiftsViewModel;
        #endregion

        #region objects
        public int ShiftId { get; set; }
        public int ShiftEmployeeId { get; set; }
        public bool Cancelled { get; set; }
        public bool Supervisor { get; set; }
        public bool TeamLeader { get; set; }
        public bool HasLinkedShifts { get; set; }
        public string EmployeeName { get; set; }

        public bool Confirmed
        {
            get => this._Confirmed;
            set
            {
                if (this._Confirmed == value)
                {
                    return;
                }

                this._Confirmed = value;
                // NewShift is computed from this value, so its change is raised too.
                RaisePropertyChanged(BindablePropertyChange.Confirmed);
                RaisePropertyChanged(BindablePropertyChange.NewShift);
            }
        }

        public bool Declined
        {
            get => this._Declined;
            set
            {
                if (this._Declined == value)
                {
                    return;
                }

                this._Declined = value;
                RaisePropertyChanged(BindablePropertyChange.Declined);
                RaisePropertyChanged(BindablePropertyChange.NewShift);
            }
        }

        public bool Acknowledged
        {
            get => this._Acknowledged;
            set
            {
                if (this._Acknowledged == value)
                {
                    return;
                }

                this._Acknowledged = value;
                // Unlike Confirmed and Declined, this doesn't affect NewShift, so only its own
                // change is raised.
                RaisePropertyChanged(BindablePropertyChange.Acknowledged);
            }
        }

        /// <summary>
        /// A shift not yet answered: it can still be confirmed or declined.
        /// </summary>
        public bool NewShift => !this.Cancelled && !this.Confirmed && !this.Declined;

        public bool IsExpanded
        {
            get => this._IsExpanded;
            set
            {
                if (this._IsExpanded == value)
                {
                    return;
                }

                this._IsExpanded = value;
                RaisePropertyChanged(BindablePropertyChange.IsExpanded);
            }
        }

        // The shift list row
        public string Title { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
        public string StartEndEntry { get; set; }
        public string StartString { get; set; }
        public string EndString { get; set; }
        public string Position { get; set; }
        public string Hours { get; set; }

        // The crew row of shift details
        public bool MeetAtSite { get; set; }
        public string MeetAtSiteText { get; set; }
        public string DepotStartTime { get; set; }
        public string DepotStartDateText { get; set; }
        public string SiteStartTime { get; set; }
        public string SiteStartDateText { get; set; }
        public string PhoneNumber { get; set; }
        public bool HidePhoneNumber { get; set; }
        public string License { get; set; }

        public ICommand LoadShiftDetailsCommand { get; set; }
        public ICommand ConfirmShiftCommand { get; set; }
        public ICommand DeclineShiftCommand { get; set; }
        #endregion

        #region constructors
        public ShiftEmployeeViewModel()
        {
            // Both constructors end up here, so every row has its three commands.
            this.RegisterCommands();
        }

        public ShiftEmployeeViewModel(ApplicationContext applicationContext, EmployeeShiftsViewModel employeeShiftsViewModel) : this()
        {
            this.applicationContext = applicationContext;
            this.employeeShiftsViewModel = employeeShiftsViewModel;
        }
        #endregion

        #region methods
        public void Update(ShiftEmployeeModel model)
        {
            // Only Confirmed, Declined and Acknowledged raise PropertyChanged here; the other
            // fields are plain properties, so a bound view won't see the new values from a later
            // Update.
            this.ShiftId = model.ShiftID;
            this.ShiftEmployeeId = model.ShiftEmployeeID;
            this.Cancelled = model.Cancelled;
            this.Confirmed = model.Confirmed;
            this.Declined = model.Declined;
            this.Acknowledged = model.Acknowledged;
            this.Supervisor = model.Supervisor;
            this.TeamLeader = model.TeamLeader;
            this.HasLinkedShifts = model.HasLinkedShifts;
            this.EmployeeName = model.EmployeeName;

            // The weekday name followed by the date in DisplayDateFormat; a shift date that
            // doesn't parse gives null.
            this.Title = model.ShiftDate.ToDateTime()?.ToString("dddd " + this.DisplayDateFormat, CultureInfo.InvariantCulture);
            this.Name = model.Client;
            this.Location = model.Location;
            // Each end is formatted by DisplayTime, e.g. "07:00 - 15:30" in the user's clock
            // format.
            this.StartEndEntry = $"{this.DisplayTime(model.StartSiteTimeText)} - {this.DisplayTime(model.FinishSiteTimeText)}";
            // Those who meet at site have no depot start.
            this.StartString = model.MeetAtSite || string.IsNullOrEmpty(model.StartDepotTimeText)
                ? $"Start: {this.DisplayTime(model.StartSiteTimeText)} on site"
                : $"Start: {this.DisplayTime(model.StartDepotTimeText)} at depot, {this.DisplayTime(model.StartSiteTimeText)} on site";
            this.EndString = $"Finish: {this.DisplayTime(model.FinishSiteTimeText)}";
            this.Position = model.WorkType;
            // Worked out from the site times only, not from the depot start.
            this.Hours = this.GetHours(model.StartSiteTimeText, model.FinishSiteTimeText);

            // Dates are shown only when they differ from the shift date, as on shift details.
            this.MeetAtSite = model.MeetAtSite;
            this.MeetAtSiteText = model.MeetAtSiteText;
            this.SiteStartTime = model.StartSiteTimeText;
            // A site start on the shift date gives an empty text; one on a different date shows
            // that date.
            this.SiteStartDateText = !string.IsNullOrEmpty(model.SiteStartDate) && model.SiteStartDate != model.ShiftDate ? model.SiteStartDate : string.Empty;
            // Those who meet at site get no depot start time or date.
            this.DepotStartTime = model.MeetAtSite ? string.Empty : model.StartDepotTimeText;
            this.DepotStartDateText = !model.MeetAtSite && !string.IsNullOrEmpty(model.DepotStartDate) && model.DepotStartDate != model.ShiftDate ? model.DepotStartDate : string.Empty;
            this.PhoneNumber = model.PhoneNumber;
            this.HidePhoneNumber = model.HidePhoneNumber;
            this.License = model.License;
        }

        public void ConfirmShiftEmployee()
        {
            this.AnswerShift(true);
        }

        public void DeclineShiftEmployee()
        {
            this.AnswerShift(false);
        }

        /// <summary>
        /// Sends the answer; the list's busy state and message show the progress, and the row
        /// takes the answer once the server has kept it.
        /// </summary>
        private void AnswerShift(bool confirm)
        {
            var shifts = this.employeeShiftsViewModel;
            shifts.ClearMessage();
            // Offline, nothing is sent and Busy is never set.
            if (!CrossConnectivity.Current.IsConnected)
            {
                shifts.SetMessage("Network connection required.", true);
                return;
            }

            // The callback clears Busy first, so it is reset on every answer, error or not.
            shifts.Busy = true;
            ShiftEmployeeConfirmationRequest parameter = new ShiftEmployeeConfirmationRequest();
            parameter.ShiftEmployeeId = this.ShiftEmployeeId;
            Action<GenericScriptResult<bool>, string> callback = (result, error) =>
            {
                shifts.Busy = false;
                if (!string.IsNullOrEmpty(error))
                {
                    shifts.SetMessage(error, true);
                    return;
                }

                if (!result.IsSuccess)
                {
                    shifts.SetMessage(result.ScriptException.Message, true);
                    return;
                }

                // A false model means the answer wasn't applied: the row is kept as it is and no
                // message is shown.
                if (result.Model)
                {
                    // Confirming sets Confirmed and clears Declined, declining does the reverse;
                    // either way the row is acknowledged and NewShift becomes false.
                    this.Confirmed = confirm;
                    this.Declined = !confirm;
                    this.Acknowledged = true;
                }
            };

            // Both calls share the same request and callback; only the controller method differs.
            if (confirm)
            {
                this.applicationContext.shiftController.ConfirmShiftEmployee(parameter, callback);
            }
            else
            {
                this.applicationContext.shiftController.DeclineShiftEmployee(parameter, callback);
            }
        }

        /// <summary>
        /// An "HH:mm" time in the user's clock format; other text as it is.
        /// </summary>
        private string DisplayTime(string time)
        {
            // A time that parses is reformatted with DisplayTimeFormat; anything else is shown as
            // given.
            return time.ToDateTime(DorraNor.Constants.DefaultTimeFormat)?.ToString(this.DisplayTimeFormat, CultureInfo.InvariantCulture) ?? time;
        }

        /// <summary>
        /// Site start to finish; a finish before the start ends the next day (22:00 to 06:00 is 8 Hours).
        /// </summary>
        private string GetHours(string start, string finish)
        {
            var startTime = start.ToDateTime(DorraNor.Constants.DefaultTimeFormat);
            var finishTime = finish.ToDateTime(DorraNor.Constants.DefaultTimeFormat);
            // Either time missing or unparsable gives an empty text.
            if (startTime == null || finishTime == null)
            {
                return string.Empty;
            }

            // 20:30 to 05:15 gives -15.25, plus 24 is 8.75; equal times give 0.
            var hours = (finishTime.Value - startTime.Value).TotalHours;
            if (hours < 0)
            {
                hours += 24;
            }
            // "0.##" keeps at most two decimals with no trailing zeros, e.g. 8.75 Hours or 8
            // Hours.
            return $"{hours.ToString("0.##", CultureInfo.InvariantCulture)} Hours";
        }
        #endregion

        #region events
        private void RegisterCommands()
        {
            // Each message is named after its MessageTypes value and carries this row as sender.
            this.LoadShiftDetailsCommand = new Command(() => MessagingCenter.Send(this, MessageTypes.LoadShiftDetails.ToString()));
            this.ConfirmShiftCommand = new Command(() => MessagingCenter.Send(this, MessageTypes.ConfirmShift.ToString()));
            this.DeclineShiftCommand = new Command(() => MessagingCenter.Send(this, MessageTypes.DeclineShift.ToString()));
        }
        #endregion
    }
}
