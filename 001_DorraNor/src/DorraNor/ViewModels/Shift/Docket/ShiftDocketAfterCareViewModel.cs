/*
 * Holds one after-care row of a docket: Update copies a ShiftDocketAfterCareModel in, GetData
 * builds one back out, and Validate checks it before saving. Dropdown picks are matched by id
 * against lists held by the parent ShiftDocketViewModel, which also carries out removal.
 * EnableQuantity switches the row between editable equipment, needing a picked item and a whole
 * quantity from 1 to 32767, and a fixed entry whose Equipment text is kept as given. Setters raise
 * PropertyChanged only when the value differs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using RennoNia.Models;
using RennoNia.Models.Enums;
using RennoNia.Models.Extensions;
using RennoNia.Models.Shift.Docket;
using DorraNor.Validations;
using Xamarin.Forms;

namespace DorraNor.ViewModels.Shift.Docket
{
    /// <summary>
    /// Equipment left on site after the shift: picked equipment with a quantity, or an arrow board
    /// of the docket (not editable), with the pickup date and the vehicle it came from.
    /// </summary>
    public class ShiftDocketAfterCareViewModel : ViewModelBase
    {
        /// <summary>
        /// The parent docket: source of the equipment and vehicle lists, and the owner asked to
        /// remove this row.
        /// </summary>
        private readonly ShiftDocketViewModel shiftDocket;
        private string equipment;
        private bool replacement;
        private DateTime? pickupDate;
        private PhraseItemModel selectedShiftDocketVehicle;
        private string shiftDocketVehicleRego;
        private bool enableQuantity;

        public ShiftDocketAfterCareViewModel(ShiftDocketViewModel shiftDocket)
        {
            this.shiftDocket = shiftDocket;
            this.SelectedEquipment = new Validatable<PhraseItemModel>();
            this.SelectedEquipment.ValidationRules.Add(new RequiredValidationRule<PhraseItemModel> { DataType = DataTypes.DropDownList, Error = "Equipment is required." });
            this.Quantity = new Validatable<string>();
            this.Quantity.ValidationRules.Add(new RequiredValidationRule<string> { DataType = DataTypes.Text, Error = "Qty is required." });
            // The range stops at short.MaxValue so any quantity that passes also parses in
            // GetData's short.TryParse; "0" fails with the range error.
            this.Quantity.ValidationRules.Add(new NumberValidationRule<string> { AllowDecimal = false, ValidateRange = true, MinValue = 1, MaxValue = short.MaxValue, RangeError = "Qty must be 1 or more." });
            // The view passes a field name; Clear knows Equipment, PickupDate and
            // ShiftDocketVehicle.
            this.ClearAfterCareCommand = new Command<string>(this.Clear);
            // The row passes itself, and the docket does the removal.
            this.RemoveAfterCareCommand = new Command(() => this.shiftDocket.RemoveAfterCare(this));
        }

        #region properties
        /// <summary>
        /// The ids and RowVersion are set only by Update and sent back unchanged by GetData; they
        /// stay null until Update runs.
        /// </summary>
        public int? ShiftDocketAfterCareId { get; private set; }

        public int? ShiftDocketArrowBoardId { get; private set; }

        public byte[] RowVersion { get; private set; }

        public bool Deleted { get; set; }

        public Validatable<PhraseItemModel> SelectedEquipment { get; }

        public Validatable<string> Quantity { get; }

        /// <summary>
        /// The equipment's name as saved (an arrow board's type and rego).
        /// </summary>
        public string Equipment { get => this.equipment; set => this.Set(ref this.equipment, value, nameof(this.Equipment)); }

        public bool Replacement { get => this.replacement; set => this.Set(ref this.replacement, value, nameof(this.Replacement)); }

        public DateTime? PickupDate { get => this.pickupDate; set => this.Set(ref this.pickupDate, value, nameof(this.PickupDate)); }

        public PhraseItemModel SelectedShiftDocketVehicle
        {
            get => this.selectedShiftDocketVehicle;
            set
            {
                this.Set(ref this.selectedShiftDocketVehicle, value, nameof(this.SelectedShiftDocketVehicle));
                // Picking a vehicle also sets the rego from the item's Text; clearing the pick
                // clears the rego.
                this.ShiftDocketVehicleRego = value?.Text;
            }
        }

        public string ShiftDocketVehicleRego { get => this.shiftDocketVehicleRego; set => this.Set(ref this.shiftDocketVehicleRego, value, nameof(this.ShiftDocketVehicleRego)); }

        /// <summary>
        /// False for an arrow board: equipment, quantity and vehicle are then shown, not edited.
        /// </summary>
        public bool EnableQuantity { get => this.enableQuantity; set => this.Set(ref this.enableQuantity, value, nameof(this.EnableQuantity)); }

        public ICommand ClearAfterCareCommand { get; }

        public ICommand RemoveAfterCareCommand { get; }
        #endregion

        public void Update(ShiftDocketAfterCareModel model)
        {
            this.ShiftDocketAfterCareId = model.ShiftDocketAfterCareId;
            this.ShiftDocketArrowBoardId = model.ShiftDocketArrowBoardId;
            this.RowVersion = model.RowVersion;
            this.Deleted = model.Deleted;
            this.EnableQuantity = model.EnableQuantity;
            this.Equipment = model.Equipment;
            // The picked items must be the pickers' own items, so they are found in the docket's lists.
            this.SelectedEquipment.Value = this.shiftDocket.Equipments?.FirstOrDefault(e => e.Id == model.EquipmentId);
            // A null model quantity leaves the quantity text null.
            this.Quantity.Value = model.Quantity?.ToString();
            this.Replacement = model.Replacement;
            // Parsed with the same dd/MM/yyyy format that GetData writes.
            this.PickupDate = model.PickupDate.ToDateTime(DateFormat);
            this.SelectedShiftDocketVehicle = this.shiftDocket.ShiftDocketVehicleItems?.FirstOrDefault(v => v.Id == model.ShiftDocketVehicleId);
            // Set again after the vehicle setter, so the saved rego stays even when the vehicle id
            // isn't found in the docket's list.
            this.ShiftDocketVehicleRego = model.ShiftDocketVehicleRego;
        }

        public ShiftDocketAfterCareModel GetData()
        {
            // Equipment text follows the mode: the picked item's Text when editable, the stored
            // Equipment otherwise. A quantity that won't parse as a short goes out as null, and
            // the date is written with the invariant culture as dd/MM/yyyy.
            return new ShiftDocketAfterCareModel
            {
                ShiftDocketAfterCareId = this.ShiftDocketAfterCareId,
                ShiftDocketArrowBoardId = this.ShiftDocketArrowBoardId,
                EquipmentId = (byte?)this.SelectedEquipment.Value?.Id,
                Equipment = this.EnableQuantity ? this.SelectedEquipment.Value?.Text : this.Equipment,
                Quantity = short.TryParse(this.Quantity.Value, out var quantity) ? quantity : (short?)null,
                Replacement = this.Replacement,
                PickupDate = this.PickupDate?.ToString(DateFormat, CultureInfo.InvariantCulture),
                ShiftDocketVehicleId = this.SelectedShiftDocketVehicle?.Id,
                ShiftDocketVehicleRego = this.ShiftDocketVehicleRego,
                EnableQuantity = this.EnableQuantity,
                RowVersion = this.RowVersion,
                Deleted = this.Deleted
            };
        }

        /// <summary>
        /// Only editable equipment is checked: it needs the equipment and a whole quantity.
        /// </summary>
        public bool Validate()
        {
            if (!this.EnableQuantity)
            {
                return true;
            }
            // The non-short-circuit & runs both validations, so both fields show their errors at
            // once.
            return this.SelectedEquipment.Validate() & this.Quantity.Validate();
        }

        /// <summary>
        /// Shared by Update's parsing and GetData's formatting, so a saved date reads back the
        /// same.
        /// </summary>
        private const string DateFormat = "dd/MM/yyyy";

        private void Clear(string field)
        {
            // An unknown field name does nothing.
            switch (field)
            {
                case "Equipment":
                    this.SelectedEquipment.Value = null;
                    break;
                case "PickupDate":
                    this.PickupDate = null;
                    break;
                case "ShiftDocketVehicle":
                    this.SelectedShiftDocketVehicle = null;
                    break;
            }
        }

        /// <summary>
        /// Uses the type's default equality, so PropertyChanged is raised only for a real change.
        /// </summary>
        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                this.OnPropertyChanged(propertyName);
            }
        }
    }
}
