/*
 * Edits one employee's docket times. Update splits the model's start, finish and break date-times
 * into date and time fields, and GetData joins them back, adding each value's offset in the
 * model's time zone. CheckWorkTimes runs its checks in a fixed order and sets ValidWorkTimes,
 * Duration and the message. Any time field changed after Update reruns the check in save mode, so
 * the hours follow each edit. The parent ShiftDocketViewModel supplies the work types and the
 * copy-down and company rules, and starts the copy from another row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using RennoNia.Models;
using RennoNia.Models.Extensions;
using RennoNia.Models.Shift.Docket;
using RennoNia.Models.UI;
using Xamarin.Forms;

namespace DorraNor.ViewModels.Shift.Docket
{
    /// <summary>
    /// One employee's row of a docket: work type, start, finish and break, entered in the
    /// employee's time zone, with the worked hours or the reason they can't be worked out.
    /// </summary>
    public class ShiftDocketEmployeeViewModel : ViewModelBase
    {
        private readonly ShiftDocketViewModel shiftDocket;
        /// <summary>
        /// Null until Update. EmployeeName copes with that, but ShiftEmployeeId, GetData and
        /// CheckWorkTimes read it directly, so Update must come first.
        /// </summary>
        private ShiftDocketEmployeeModel model;
        private PhraseItemModel selectedWorkType;
        private DateTime? startDate;
        private TimeSpan? startTime;
        private DateTime? finishDate;
        private TimeSpan? finishTime;
        private TimeSpan? breakStartTime;
        private string breakMinutes;
        private bool noShow;
        private bool canCopyTimes;
        private bool validWorkTimes;
        private string duration;

        public ShiftDocketEmployeeViewModel(ShiftDocketViewModel shiftDocket)
        {
            this.shiftDocket = shiftDocket;
            this.CopyWorkTimesCommand = new Command(() => this.shiftDocket.CopyWorkTimes(this));
        }

        #region properties
        public int ShiftEmployeeId => this.model.ShiftEmployeeId;

        public string EmployeeName => this.model?.EmployeeName;

        public PhraseItemModel SelectedWorkType
        {
            get => this.selectedWorkType;
            set
            {
                this.Set(ref this.selectedWorkType, value, nameof(this.SelectedWorkType));
                // SelectedWorkTypeText depends on the pick, so its change is raised as well, even
                // when the pick itself didn't change.
                this.OnPropertyChanged(nameof(this.SelectedWorkTypeText));
            }
        }

        /// <summary>
        /// Falls back to the model's work type name when the id isn't in the docket's list.
        /// </summary>
        public string SelectedWorkTypeText => this.SelectedWorkType?.Text ?? this.model?.WorkTypeName;

        /// <summary>
        /// The time setters go through SetTime, so each edit reruns the save-mode check.
        /// </summary>
        public DateTime? StartDate { get => this.startDate; set => this.SetTime(ref this.startDate, value, nameof(this.StartDate)); }

        public TimeSpan? StartTime { get => this.startTime; set => this.SetTime(ref this.startTime, value, nameof(this.StartTime)); }

        public DateTime? FinishDate { get => this.finishDate; set => this.SetTime(ref this.finishDate, value, nameof(this.FinishDate)); }

        public TimeSpan? FinishTime { get => this.finishTime; set => this.SetTime(ref this.finishTime, value, nameof(this.FinishTime)); }

        public TimeSpan? BreakStartTime { get => this.breakStartTime; set => this.SetTime(ref this.breakStartTime, value, nameof(this.BreakStartTime)); }

        public string BreakMinutes { get => this.breakMinutes; set => this.SetTime(ref this.breakMinutes, value, nameof(this.BreakMinutes)); }

        public bool NoShow { get => this.noShow; set => this.SetTime(ref this.noShow, value, nameof(this.NoShow)); }

        /// <summary>
        /// Set by the docket for every row but the last.
        /// </summary>
        public bool CanCopyTimes { get => this.canCopyTimes; set => this.Set(ref this.canCopyTimes, value, nameof(this.CanCopyTimes)); }

        public bool ValidWorkTimes { get => this.validWorkTimes; set => this.Set(ref this.validWorkTimes, value, nameof(this.ValidWorkTimes)); }

        /// <summary>
        /// The worked hours less the break, e.g. "7 hrs 30 mins".
        /// </summary>
        public string Duration { get => this.duration; set => this.Set(ref this.duration, value, nameof(this.Duration)); }

        public ICommand CopyWorkTimesCommand { get; }
        #endregion

        public void Update(ShiftDocketEmployeeModel model)
        {
            this.model = model;
            // A work type id not in the list, or a null list, leaves the pick null.
            this.SelectedWorkType = this.shiftDocket.WorkTypes?.FirstOrDefault(w => w.Id == model.WorkTypeId);
            // A time that is not entered yet keeps the default date, so only the time is left to pick.
            var start = model.StartDateTime.ToDateTime(Constants.DefaultDateTimeFormat);
            var finish = model.FinishDateTime.ToDateTime(Constants.DefaultDateTimeFormat);
            var breakStart = model.BreakStartDateTime.ToDateTime(Constants.DefaultDateTimeFormat);
            // A missing start keeps DefaultStartDate as the date and leaves StartTime null.
            this.StartDate = start?.Date ?? model.DefaultStartDate.ToDateTime(DateFormat);
            this.StartTime = start?.TimeOfDay;
            this.FinishDate = finish?.Date ?? model.DefaultFinishDate.ToDateTime(DateFormat);
            this.FinishTime = finish?.TimeOfDay;
            // Only the break's time of day is kept; BreakStart works out its date again when
            // saving.
            this.BreakStartTime = breakStart?.TimeOfDay;
            this.BreakMinutes = model.BreakMinutes?.ToString();
            this.NoShow = model.NoShow;
            // EmployeeName has no setter and reads the model, so its change is raised by hand.
            this.OnPropertyChanged(nameof(this.EmployeeName));
            // The setters above recheck only on a change, so this final check makes Duration and
            // the message match the loaded row even when no field changed.
            this.CheckWorkTimes(false);
        }

        public ShiftDocketEmployeeModel GetData()
        {
            // A date without a time, or a time without a date, gives null.
            var start = At(this.StartDate, this.StartTime);
            var finish = At(this.FinishDate, this.FinishTime);
            var breakStart = this.BreakStart(start);
            // WorkTypeId falls back to the model's when nothing is picked, and break minutes that
            // don't parse go out as null. Comments, MealAllowance and RowVersion pass through from
            // the loaded model.
            return new ShiftDocketEmployeeModel
            {
                ShiftDocketEmployeeId = this.model.ShiftDocketEmployeeId,
                ShiftDocketId = this.model.ShiftDocketId,
                ShiftEmployeeId = this.model.ShiftEmployeeId,
                WorkTypeId = this.SelectedWorkType?.Id ?? this.model.WorkTypeId,
                TimeZone = this.model.TimeZone,
                StartDateTime = start?.ToString(Constants.DefaultDateTimeFormat, CultureInfo.InvariantCulture),
                StartOffset = start.ToZoneTimeModel(this.model.TimeZone)?.Offset,
                FinishDateTime = finish?.ToString(Constants.DefaultDateTimeFormat, CultureInfo.InvariantCulture),
                FinishOffset = finish.ToZoneTimeModel(this.model.TimeZone)?.Offset,
                BreakStartDateTime = breakStart?.ToString(Constants.DefaultDateTimeFormat, CultureInfo.InvariantCulture),
                BreakStartOffset = breakStart.ToZoneTimeModel(this.model.TimeZone)?.Offset,
                BreakMinutes = int.TryParse(this.BreakMinutes, out var minutes) ? minutes : (int?)null,
                Comments = this.model.Comments,
                MealAllowance = this.model.MealAllowance,
                NoShow = this.NoShow,
                RowVersion = this.model.RowVersion
            };
        }

        /// <summary>
        /// Copies the other row's start and finish, and its break where the docket copies breaks down.
        /// </summary>
        public void CopyWorkTimes(ShiftDocketEmployeeViewModel employee)
        {
            this.StartDate = employee.StartDate;
            this.StartTime = employee.StartTime;
            this.FinishDate = employee.FinishDate;
            this.FinishTime = employee.FinishTime;
            if (this.shiftDocket.BreakStartCopyDown)
            {
                this.BreakStartTime = employee.BreakStartTime;
            }
            if (this.shiftDocket.BreakMinsCopyDown)
            {
                this.BreakMinutes = employee.BreakMinutes;
            }
        }

        /// <summary>
        /// A no-show is always valid. Times may be left out while the docket is only saved; for
        /// approval they are required, with the break start when the company requires it.
        /// </summary>
        public bool Validate(bool approveDocket)
        {
            return this.CheckWorkTimes(approveDocket);
        }

        private bool CheckWorkTimes(bool approveDocket)
        {
            string error = null;
            var start = At(this.StartDate, this.StartTime);
            var finish = At(this.FinishDate, this.FinishTime);
            // TryParse leaves minutes at 0 on empty or bad text, so an empty break counts as no
            // break.
            var hasBreakMinutes = int.TryParse(this.BreakMinutes, out var minutes);
            TimeDurationModel worked = null;
            // A no-show skips every check: no error, but worked stays null, so ValidWorkTimes is
            // false and Duration is null.
            if (this.NoShow)
            {
            }
            else if (!string.IsNullOrEmpty(this.BreakMinutes) && (!hasBreakMinutes || minutes < 0))
            {
                // Empty break minutes are allowed; text that isn't an int, or a negative number,
                // is refused, e.g. "30" passes, "-5" and "half" fail.
                error = "Break minutes must be a whole number.";
            }
            else if (start == null || finish == null)
            {
                // When only saving, missing times aren't an error, but worked stays null, so no
                // Duration is shown.
                error = approveDocket ? "Start and finish times are required." : null;
            }
            else if (!start.ValidateTime(this.model.TimeZone).IsValid || !finish.ValidateTime(this.model.TimeZone).IsValid)
            {
                // Each time must be valid in the row's time zone before its zone time and offset
                // are used.
                error = "A time falls in a daylight saving change; please pick another time.";
            }
            else if (finish <= start)
            {
                // A finish equal to the start is refused as well.
                error = "Finish time must be after the start time.";
            }
            else if ((worked = start.ToZoneTimeModel(this.model.TimeZone).ToDuration(finish.ToZoneTimeModel(this.model.TimeZone), minutes)).IsValid == false)
            {
                // worked is assigned inside the condition above: the zone-aware time between start
                // and finish less the break minutes, invalid when the break is longer. Later
                // branches keep it for Duration.
                error = "The break is longer than the time worked.";
            }
            else if (this.shiftDocket.DocketStartNotEarlierThanSchedule && start < this.model.ScheduleStartDateTime)
            {
                // Applies only when the docket sets this rule, against the model's scheduled
                // start.
                error = "Start time can't be earlier than the scheduled start.";
            }
            else if (approveDocket && this.shiftDocket.BreakStartRequired && minutes > 0 && this.BreakStartTime == null)
            {
                // Only for approval, and only when the break is more than 0 minutes.
                error = "Break start time is required.";
            }

            // The message is set or cleared on every check, flagged as an error only when there is
            // one.
            this.SetMessage(error, error != null);
            // Needs both no error and a worked duration, so a no-show, or a saved row with times
            // missing, shows no hours.
            this.ValidWorkTimes = error == null && worked != null;
            this.Duration = this.ValidWorkTimes ? $"{worked.Hours} hrs {worked.Mins} mins" : null;
            return error == null;
        }

        /// <summary>
        /// The break starts on the start date, or on the next day when its time is before the start time.
        /// </summary>
        private DateTime? BreakStart(DateTime? start)
        {
            if (start == null || this.BreakStartTime == null)
            {
                return null;
            }
            // For a 22:00 start, a 01:30 break falls on the next day; for an 08:00 start, a 12:00
            // break stays on the same day.
            return start.Value.Date.Add(this.BreakStartTime.Value).AddDays(this.BreakStartTime < start.Value.TimeOfDay ? 1 : 0);
        }

        private const string DateFormat = "dd/MM/yyyy";

        private static DateTime? At(DateTime? date, TimeSpan? time)
        {
            // The date's own time of day is dropped before the time is added.
            return date.HasValue && time.HasValue ? date.Value.Date.Add(time.Value) : (DateTime?)null;
        }

        /// <summary>
        /// Sets a time field and works the hours out again (only once the row is loaded).
        /// </summary>
        private void SetTime<T>(ref T field, T value, string propertyName)
        {
            // Skipped before Update sets the model, since CheckWorkTimes reads it.
            if (this.Set(ref field, value, propertyName) && this.model != null)
            {
                this.CheckWorkTimes(false);
            }
        }

        private bool Set<T>(ref T field, T value, string propertyName)
        {
            // Returns whether the value changed, so SetTime rechecks only on a real edit.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }
    }
}
