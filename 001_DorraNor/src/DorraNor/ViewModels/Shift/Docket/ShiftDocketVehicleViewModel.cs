/*
 * Holds the editable state of one vehicle on a shift docket for binding; Update copies it in from
 * a ShiftDocketVehicleModel and GetData builds a model to send back. The roof-mounted arrow board
 * answer is kept as two flags, Used and NotUsed, so that not answered yet (both false) can be told
 * apart from an explicit no. Update turns the model's nullable bool into that pair, and GetData
 * turns it back. Validate checks the pair before approval and stores the outcome in
 * ValidRoofMountedArrowBoardUsedSelection so it can be bound.
 */
using System;
using RennoNia.Models.Shift.Docket;

namespace DorraNor.ViewModels.Shift.Docket
{
    public class ShiftDocketVehicleViewModel : ViewModelBase
    {
        #region property names

        /// <summary>
        /// Each constant equals its property's own name through nameof, so the strings passed to
        /// OnPropertyChanged stay in step if a property is renamed.
        /// </summary>
        private static class PropertyNames
        {
            public const string ShiftDocketVehicleId = nameof(ShiftDocketVehicleId);
            public const string VehicleType = nameof(VehicleType);
            public const string Rego = nameof(Rego);
            public const string Driver = nameof(Driver);
            public const string RoofMountedArrowBoard = nameof(RoofMountedArrowBoard);
            public const string RoofMountedArrowBoardUsed = nameof(RoofMountedArrowBoardUsed);
            public const string RoofMountedArrowBoardNotUsed = nameof(RoofMountedArrowBoardNotUsed);
            public const string ValidRoofMountedArrowBoardUsedSelection = nameof(ValidRoofMountedArrowBoardUsedSelection);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The two false assignments match the field defaults and raise no notification. Setting
        /// ValidRoofMountedArrowBoardUsedSelection to true does change it from false, so it
        /// notifies, and the vehicle counts as valid until Validate runs.
        /// </summary>
        public ShiftDocketVehicleViewModel()
        {
            RoofMountedArrowBoardUsed = false;
            RoofMountedArrowBoardNotUsed = false;
            ValidRoofMountedArrowBoardUsedSelection = true;
        }

        #endregion

        #region properties

        private int _ShiftDocketVehicleId;

        public int ShiftDocketVehicleId
        {
            get => _ShiftDocketVehicleId;
            set
            {
                // Returns early on an unchanged value so OnPropertyChanged is only called on a
                // real change; every other setter here uses the same guard.
                if (_ShiftDocketVehicleId == value)
                {
                    return;
                }

                _ShiftDocketVehicleId = value;
                OnPropertyChanged(PropertyNames.ShiftDocketVehicleId);
            }
        }

        private string _VehicleType;

        public string VehicleType
        {
            get => _VehicleType;
            set
            {
                // Ordinal comparison matches exact characters, so changing "abc1" to "ABC1" counts
                // as a change and notifies.
                if (string.Equals(_VehicleType, value, StringComparison.Ordinal))
                {
                    return;
                }

                _VehicleType = value;
                OnPropertyChanged(PropertyNames.VehicleType);
            }
        }

        private string _Rego;

        public string Rego
        {
            get => _Rego;
            set
            {
                if (string.Equals(_Rego, value, StringComparison.Ordinal))
                {
                    return;
                }

                _Rego = value;
                OnPropertyChanged(PropertyNames.Rego);
            }
        }

        private string _Driver;

        public string Driver
        {
            get => _Driver;
            set
            {
                if (string.Equals(_Driver, value, StringComparison.Ordinal))
                {
                    return;
                }

                _Driver = value;
                OnPropertyChanged(PropertyNames.Driver);
            }
        }

        /// <summary>
        /// True when the vehicle has a roof-mounted arrow board; only then do Validate and GetData
        /// look at the Used/NotUsed pair.
        /// </summary>
        private bool _RoofMountedArrowBoard;

        public bool RoofMountedArrowBoard
        {
            get => _RoofMountedArrowBoard;
            set
            {
                if (_RoofMountedArrowBoard == value)
                {
                    return;
                }

                _RoofMountedArrowBoard = value;
                OnPropertyChanged(PropertyNames.RoofMountedArrowBoard);
            }
        }

        /// <summary>
        /// Nothing here keeps this flag and RoofMountedArrowBoardNotUsed exclusive; if both are
        /// true, GetData sends true.
        /// </summary>
        private bool _RoofMountedArrowBoardUsed;

        public bool RoofMountedArrowBoardUsed
        {
            get => _RoofMountedArrowBoardUsed;
            set
            {
                if (_RoofMountedArrowBoardUsed == value)
                {
                    return;
                }

                _RoofMountedArrowBoardUsed = value;
                OnPropertyChanged(PropertyNames.RoofMountedArrowBoardUsed);
            }
        }

        private bool _RoofMountedArrowBoardNotUsed;

        public bool RoofMountedArrowBoardNotUsed
        {
            get => _RoofMountedArrowBoardNotUsed;
            set
            {
                if (_RoofMountedArrowBoardNotUsed == value)
                {
                    return;
                }

                _RoofMountedArrowBoardNotUsed = value;
                OnPropertyChanged(PropertyNames.RoofMountedArrowBoardNotUsed);
            }
        }

        private bool _ValidRoofMountedArrowBoardUsedSelection;

        public bool ValidRoofMountedArrowBoardUsedSelection
        {
            get => _ValidRoofMountedArrowBoardUsedSelection;
            set
            {
                if (_ValidRoofMountedArrowBoardUsedSelection == value)
                {
                    return;
                }

                _ValidRoofMountedArrowBoardUsedSelection = value;
                OnPropertyChanged(PropertyNames.ValidRoofMountedArrowBoardUsedSelection);
            }
        }

        /// <summary>
        /// Passed through from Update to GetData and raises no change notification.
        /// </summary>
        public byte[] RowVersion { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Copies model fields in through the setters, so only values that differ raise
        /// notifications.
        /// </summary>
        public void Update(ShiftDocketVehicleModel model)
        {
            ShiftDocketVehicleId = model.ShiftDocketVehicleId;
            VehicleType = model.Type;
            Rego = model.Rego;
            Driver = model.Driver;
            RoofMountedArrowBoard = model.RoofMountedArrowBoard;

            // A null answer leaves both flags as they were rather than clearing them. Otherwise
            // true gives Used=true and NotUsed=false, and false gives Used=false and NotUsed=true.
            if (model.RoofMountedArrowBoardUsed.HasValue)
            {
                RoofMountedArrowBoardUsed = model.RoofMountedArrowBoardUsed.GetValueOrDefault();
                RoofMountedArrowBoardNotUsed = model.RoofMountedArrowBoardUsed.GetValueOrDefault() == false
                                                    && model.RoofMountedArrowBoardUsed.HasValue;
            }

            RowVersion = model.RowVersion;
        }

        /// <summary>
        /// Builds a model carrying only the id, the arrow-board answer and RowVersion; VehicleType,
        /// Rego and Driver are not copied back.
        /// </summary>
        public ShiftDocketVehicleModel GetData()
        {
            ShiftDocketVehicleModel model = new ShiftDocketVehicleModel
            {
                ShiftDocketVehicleId = ShiftDocketVehicleId
            };

            // The answer is only written when a board is fitted and one flag is set; otherwise
            // RoofMountedArrowBoardUsed on the new model is left unassigned. Example: board true,
            // Used false, NotUsed true gives false; board false gives no assignment whatever the
            // flags.
            if (RoofMountedArrowBoard && (RoofMountedArrowBoardUsed || RoofMountedArrowBoardNotUsed))
            {
                model.RoofMountedArrowBoardUsed = RoofMountedArrowBoardUsed;
            }

            model.RowVersion = RowVersion;

            return model;
        }

        /// <summary>
        /// A selection is only required when approving the docket and the vehicle has a board; in
        /// every other case the result is true. Example: approval true, board true, both flags
        /// false gives false. Because the result is stored in
        /// ValidRoofMountedArrowBoardUsedSelection, a later call clears an earlier failure once a
        /// flag is chosen.
        /// </summary>
        public bool Validate(bool docketApproval)
        {
            bool isValidArrowBoardUsed = true;
            if (docketApproval && RoofMountedArrowBoard)
            {
                isValidArrowBoardUsed = RoofMountedArrowBoardUsed || RoofMountedArrowBoardNotUsed;
            }

            ValidRoofMountedArrowBoardUsedSelection = isValidArrowBoardUsed;

            return isValidArrowBoardUsed;
        }

        #endregion
    }
}
