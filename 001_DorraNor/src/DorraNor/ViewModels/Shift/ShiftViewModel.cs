/*
 * Holds the display details of one shift (depot, client, location, coordinates, date, type and
 * site contact) for binding, filled from a ShiftModel by Update. Each settable property keeps a
 * backing field and calls OnPropertyChanged only when the new value differs. ShiftDateAndType is
 * derived from ShiftDate and ShiftType, and both of those setters announce it as well as
 * themselves, so it is re-read whenever either changes. Update also derives HasMapAddress and
 * LatLngText from the model's latitude and longitude, which count as a map address only when both
 * are present.
 */
using System;
using DorraNor.Extensions;
using RennoNia.Models.Core;
using RennoNia.Models.Shift;

namespace DorraNor.ViewModels.Shift
{
    public class ShiftViewModel : ViewModelBase
    {
        #region Constructor

        public ShiftViewModel()
        {
            Initialize();
        }

        private void Initialize()
        {

        }

        #endregion

        #region Properties

        private LinkedItem _Shift;

        public LinkedItem Shift
        {
            get => _Shift;
            set
            {
                // The static object.Equals treats two nulls as equal and otherwise calls the
                // stored item's Equals, so whether a new LinkedItem with the same contents
                // notifies depends on how LinkedItem defines equality.
                if (Equals(_Shift, value))
                {
                    return;
                }

                _Shift = value;
                OnPropertyChanged(PropertyNames.Shift);
            }
        }

        private int _ShiftID;

        public int ShiftID
        {
            get => _ShiftID;
            set
            {
                if (_ShiftID == value)
                {
                    return;
                }

                _ShiftID = value;
                OnPropertyChanged(PropertyNames.ShiftID);
            }
        }

        private byte? _DepotId;

        public byte? DepotId
        {
            get => _DepotId;
            set
            {
                // Compares the boxed nullable values: null with null is equal, null with 0 is not,
                // so clearing the depot notifies.
                if (Equals(_DepotId, value))
                {
                    return;
                }

                _DepotId = value;
                OnPropertyChanged(PropertyNames.DepotId);
            }
        }

        private string _DepotName;

        public string DepotName
        {
            get => _DepotName;
            set
            {
                if (string.Equals(_DepotName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _DepotName = value;
                OnPropertyChanged(PropertyNames.DepotName);
            }
        }

        private string _ClientName;

        public string ClientName
        {
            get => _ClientName;
            set
            {
                if (string.Equals(_ClientName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _ClientName = value;
                OnPropertyChanged(PropertyNames.ClientName);
            }
        }

        private string _Location;

        public string Location
        {
            get => _Location;
            set
            {
                if (string.Equals(_Location, value, StringComparison.Ordinal))
                {
                    return;
                }

                _Location = value;
                OnPropertyChanged(PropertyNames.Location);
            }
        }

        private decimal? _Latitude;

        public decimal? Latitude
        {
            get => _Latitude;
            set
            {
                // Decimal equality compares numeric value, not scale: replacing 1.0 with 1.00
                // counts as unchanged and raises nothing.
                if (Equals(_Latitude, value))
                {
                    return;
                }

                _Latitude = value;
                OnPropertyChanged(PropertyNames.Latitude);
            }
        }

        private decimal? _Longitude;

        public decimal? Longitude
        {
            get => _Longitude;
            set
            {
                if (Equals(_Longitude, value))
                {
                    return;
                }

                _Longitude = value;
                OnPropertyChanged(PropertyNames.Longitude);
            }
        }

        /// <summary>
        /// Only written by Update when both coordinates exist; it is not recalculated when Latitude
        /// or Longitude are set directly.
        /// </summary>
        private string _LatLngText;

        public string LatLngText
        {
            get => _LatLngText;
            set
            {
                if (string.Equals(_LatLngText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _LatLngText = value;
                OnPropertyChanged(PropertyNames.LatLngText);
            }
        }

        /// <summary>
        /// Set by Update, not by the coordinate setters, so it does not follow later direct changes
        /// to Latitude or Longitude.
        /// </summary>
        private bool _HasMapAddress;

        public bool HasMapAddress
        {
            get => _HasMapAddress;
            set
            {
                if (_HasMapAddress == value)
                {
                    return;
                }

                _HasMapAddress = value;
                OnPropertyChanged(PropertyNames.HasMapAddress);
            }
        }

        private DateTime? _ShiftDate;

        public DateTime? ShiftDate
        {
            get => _ShiftDate;
            set
            {
                if (Equals(_ShiftDate, value))
                {
                    return;
                }

                _ShiftDate = value;
                // ShiftDateAndType has no setter of its own, so it is announced here; otherwise a
                // bound display of it would keep showing the old date.
                OnPropertyChanged(PropertyNames.ShiftDateAndType);
                OnPropertyChanged(PropertyNames.ShiftDate);
            }
        }

        private string _ShiftType;

        public string ShiftType
        {
            get => _ShiftType;
            set
            {
                if (string.Equals(_ShiftType, value, StringComparison.Ordinal))
                {
                    return;
                }

                _ShiftType = value;
                OnPropertyChanged(PropertyNames.ShiftDateAndType);
                OnPropertyChanged(PropertyNames.ShiftType);
            }
        }

        private string _SiteContactName;

        public string SiteContactName
        {
            get => _SiteContactName;
            set
            {
                if (string.Equals(_SiteContactName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _SiteContactName = value;
                OnPropertyChanged(PropertyNames.SiteContactName);
            }
        }

        private string _SiteContactMobile;

        public string SiteContactMobile
        {
            get => _SiteContactMobile;
            set
            {
                if (string.Equals(_SiteContactMobile, value, StringComparison.Ordinal))
                {
                    return;
                }

                _SiteContactMobile = value;
                OnPropertyChanged(PropertyNames.SiteContactMobile);
            }
        }

        private string _ShiftComments;

        public string ShiftComments
        {
            get => _ShiftComments;
            set
            {
                if (string.Equals(_ShiftComments, value, StringComparison.Ordinal))
                {
                    return;
                }

                _ShiftComments = value;
                OnPropertyChanged(PropertyNames.ShiftComments);
            }
        }

        #endregion

        #region Computed Properties

        /// <summary>
        /// Recomputed on every read. A null ShiftType interpolates as empty text, leaving a
        /// trailing " - "; the date part comes from GetDisplayDateFromDate called on the nullable
        /// date.
        /// </summary>
        public string ShiftDateAndType => $"{ShiftDate.GetDisplayDateFromDate()} - {ShiftType}";

        #endregion

        #region Public Methods

        /// <summary>
        /// Assigns through the setters so only changed values notify; setting ShiftDate and
        /// ShiftType can announce ShiftDateAndType once for each.
        /// </summary>
        public void Update(ShiftModel model)
        {
            Shift = model.Shift;
            ShiftID = model.ShiftID;
            DepotId = model.DepotID;
            DepotName = model.DepotName;
            ClientName = model.ClientName;
            Location = model.Location;
            ShiftDate = model.ShiftDate;
            ShiftType = model.ShiftType;
            SiteContactName = model.SiteContactName;
            SiteContactMobile = model.SiteContactMobile;
            ShiftComments = model.ShiftComments;
            Latitude = model.Latitude;
            Longitude = model.Longitude;
            // Reads the model rather than the properties just set, which hold the same values; a
            // map address needs both coordinates.
            HasMapAddress = model.Latitude.HasValue && model.Longitude.HasValue;

            // When a coordinate is missing, LatLngText is not cleared and keeps whatever text an
            // earlier Update wrote. Example: -33.87 and 151.21 give "-33.87, 151.21"; the decimals
            // are formatted with the current culture, so a culture using a comma separator gives
            // "-33,87, 151,21".
            if (HasMapAddress)
            {
                LatLngText = $"{model.Latitude.Value}, {model.Longitude.Value}";
            }
        }

        #endregion
    }
}
