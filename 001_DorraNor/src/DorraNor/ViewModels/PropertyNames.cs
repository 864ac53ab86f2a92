/*
 * Holds property-name strings used when raising PropertyChanged, split over two partial classes
 * that other parts of each class may extend. Each constant is nameof applied to itself, so its
 * value is exactly its identifier: ShiftDateAndType is "ShiftDateAndType".
 */
namespace DorraNor.ViewModels
{
    /// <summary>
    /// Names of the properties that the shift view models raise PropertyChanged for.
    /// </summary>
    public static partial class PropertyNames
    {
        #region Shift
        /// <summary>
        /// A constant's value must match the bound property's name exactly, so renaming either one
        /// alone stops the view from hearing the change.
        /// </summary>
        public const string Shift = nameof(Shift);
        public const string ShiftID = nameof(ShiftID);
        public const string DepotId = nameof(DepotId);
        public const string DepotName = nameof(DepotName);
        public const string ClientName = nameof(ClientName);
        public const string Location = nameof(Location);
        public const string Latitude = nameof(Latitude);
        public const string Longitude = nameof(Longitude);
        public const string LatLngText = nameof(LatLngText);
        public const string HasMapAddress = nameof(HasMapAddress);
        public const string ShiftDate = nameof(ShiftDate);
        public const string ShiftType = nameof(ShiftType);
        public const string ShiftDateAndType = nameof(ShiftDateAndType);
        public const string SiteContactName = nameof(SiteContactName);
        public const string SiteContactMobile = nameof(SiteContactMobile);
        public const string ShiftComments = nameof(ShiftComments);
        #endregion
    }

    public static partial class BindablePropertyChange
    {
        #region Shift details
        /// <summary>
        /// These two belong to BindablePropertyChange, not PropertyNames, so callers reach them
        /// through that class.
        /// </summary>
        public const string ShiftArrowBoardId = nameof(ShiftArrowBoardId);
        public const string ArrowBoard = nameof(ArrowBoard);
        #endregion
    }
}
