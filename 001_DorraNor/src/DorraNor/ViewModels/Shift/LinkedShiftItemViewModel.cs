/*
 * A display row for one linked shift, filled in by Update from a LinkedShiftItem. Every bindable
 * property compares the old and new value and raises a change only when they differ. ShiftId is a
 * plain field and sends no notification. The constructor calls an empty Initialize, and the row
 * has no commands.
 */
namespace DorraNor.ViewModels.Shift
{
    using System;
    using NodaTime;
    using RennoNia.Models;
    using RennoNia.Models.Extensions;
    using RennoNia.Models.Shift;
    using DorraNor;

    public class LinkedShiftItemViewModel : ViewModelBase
    {
        #region variables
        private int _ShiftEmployeeId;
        /// <summary>
        /// Nullable, because the model's date text is converted by ToDateTime, and a missing date
        /// is kept as null instead of being forced to a default.
        /// </summary>
        private DateTime? _ShiftDate;
        private string _Client;
        private string _MeetAtSiteText;
        private string _MeetingDateText;
        private string _Location;
        private bool _PrimaryShift;
        private bool _LinkedShift;
        private string _ShiftTeamLeaders;
        /// <summary>
        /// Nullable, so an unknown team size stays distinct from a size of zero.
        /// </summary>
        private int? _ShiftTeamSize;
        #endregion

        #region objects
        public int ShiftEmployeeId
        {
            get => this._ShiftEmployeeId;
            set
            {
                // Value types are compared directly, so setting the same number again is ignored.
                if (this._ShiftEmployeeId == value)
                {
                    return;
                }

                this._ShiftEmployeeId = value;
                RaisePropertyChanged(BindablePropertyChange.ShiftEmployeeId);
            }
        }

        public DateTime? ShiftDate
        {
            get => this._ShiftDate;
            set
            {
                if (Equals(_ShiftDate, value))
                {
                    return;
                }

                _ShiftDate = value;
                RaisePropertyChanged(BindablePropertyChange.ShiftDate);
            }
        }

        public string Client
        {
            get => this._Client;
            set
            {
                if (string.Equals(_Client, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _Client = value;
                RaisePropertyChanged(BindablePropertyChange.Client);
            }
        }

        public string MeetAtSiteText
        {
            get => this._MeetAtSiteText;
            set
            {
                if (string.Equals(_MeetAtSiteText, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _MeetAtSiteText = value;
                RaisePropertyChanged(BindablePropertyChange.MeetAtSiteText);
            }
        }

        public string MeetingDateText
        {
            get => this._MeetingDateText;
            set
            {
                if (string.Equals(_MeetingDateText, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _MeetingDateText = value;
                RaisePropertyChanged(BindablePropertyChange.MeetingDateText);
            }
        }

        public string Location
        {
            get => this._Location;
            set
            {
                if (string.Equals(_Location, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _Location = value;
                RaisePropertyChanged(BindablePropertyChange.Location);
            }
        }

        public bool PrimaryShift
        {
            get => this._PrimaryShift;
            set
            {
                if (this._PrimaryShift == value)
                {
                    return;
                }

                this._PrimaryShift = value;
                RaisePropertyChanged(BindablePropertyChange.PrimaryShift);
            }
        }

        public bool LinkedShift
        {
            get => this._LinkedShift;
            set
            {
                if (this._LinkedShift == value)
                {
                    return;
                }

                this._LinkedShift = value;
                RaisePropertyChanged(BindablePropertyChange.LinkedShift);
            }
        }

        public string ShiftTeamLeaders
        {
            get => this._ShiftTeamLeaders;
            set
            {
                if (string.Equals(_ShiftTeamLeaders, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _ShiftTeamLeaders = value;
                RaisePropertyChanged(BindablePropertyChange.ShiftTeamLeaders);
            }
        }

        public int? ShiftTeamSize
        {
            get => this._ShiftTeamSize;
            set
            {
                if (Equals(_ShiftTeamSize, value))
                {
                    return;
                }

                _ShiftTeamSize = value;
                RaisePropertyChanged(BindablePropertyChange.ShiftTeamSize);
            }
        }

        /// <summary>
        /// A public field rather than a property, so bindings are not told when Update changes it.
        /// It serves as data for code that reads it, not for display.
        /// </summary>
        public int ShiftId;
        #endregion

        #region constructors
        public LinkedShiftItemViewModel()
        {
            this.Initialize();
        }
        #endregion

        #region methods
        public void Update(LinkedShiftItem model)
        {
            // Each assignment goes through its setter, so only the properties that actually change
            // raise notifications.
            this.ShiftEmployeeId = model.ShiftEmployeeId;
            this.ShiftId = model.ShiftId;
            // The model carries the date as a string, which the ToDateTime extension converts to
            // the nullable DateTime.
            this.ShiftDate = model.ShiftDate.ToDateTime();
            this.Client = model.Client;
            this.MeetAtSiteText = model.MeetAtSiteText;

            // The meeting date is copied only when it is non-empty and its text differs from the
            // shift date's text. For example, identical strings leave it unset. A skipped value is
            // not cleared, so a new row keeps null and a reused row keeps its earlier value.
            if(!string.IsNullOrEmpty(model.MeetingDateText) && model.MeetingDateText != model.ShiftDate)
            {
                this.MeetingDateText = model.MeetingDateText;
            }

            this.Location = model.Location;
            this.PrimaryShift = model.PrimaryShift;
            this.LinkedShift = model.LinkedShift;
            this.ShiftTeamSize = model.ShiftTeamSize;
            this.ShiftTeamLeaders = model.ShiftTeamLeaders;
        }

        /// <summary>
        /// Empty, though the constructor still calls it.
        /// </summary>
        private void Initialize()
        {
        }
        #endregion

        #region events
        #endregion
    }
}
