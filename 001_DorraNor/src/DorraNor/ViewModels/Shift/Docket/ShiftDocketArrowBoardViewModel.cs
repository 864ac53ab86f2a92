/*
 * Shows one arrow board of a docket and offers a command that gives the parent docket a new
 * after-care model for the board. CanAddToAfterCare starts true and changes only through
 * SetCanAddToAfterCare, which raises PropertyChanged on a real change, so the docket controls when
 * the board may be added.
 */
using System.Windows.Input;
using RennoNia.Models.Shift.Docket;
using Xamarin.Forms;

namespace DorraNor.ViewModels.Shift.Docket
{
    /// <summary>
    /// An arrow board of the docket, which can be left on site as after care once.
    /// </summary>
    public class ShiftDocketArrowBoardViewModel : ViewModelBase
    {
        private readonly ShiftDocketViewModel shiftDocket;
        private bool canAddToAfterCare = true;

        public ShiftDocketArrowBoardViewModel(ShiftDocketViewModel shiftDocket)
        {
            this.shiftDocket = shiftDocket;
            this.AddToAfterCareCommand = new Command(this.AddToAfterCare);
        }

        public int ShiftDocketArrowBoardId { get; private set; }

        public string ArrowBoardType { get; private set; }

        public string Rego { get; private set; }

        public bool CanAddToAfterCare => this.canAddToAfterCare;

        public ICommand AddToAfterCareCommand { get; }

        public void Update(ShiftDocketArrowBoardModel model)
        {
            // Sets the properties without raising PropertyChanged.
            this.ShiftDocketArrowBoardId = model.ShiftDocketArrowBoardId;
            this.ArrowBoardType = model.Type;
            this.Rego = model.Rego;
        }

        public void SetCanAddToAfterCare(bool canAddToAfterCare)
        {
            if (this.canAddToAfterCare != canAddToAfterCare)
            {
                this.canAddToAfterCare = canAddToAfterCare;
                this.OnPropertyChanged(nameof(this.CanAddToAfterCare));
            }
        }

        /// <summary>
        /// The board goes to after care as it is: one of it, not editable.
        /// </summary>
        private void AddToAfterCare()
        {
            // The model carries the board id and "Type - Rego" text, e.g. type "Arrow" and rego
            // "ABC123" give "Arrow - ABC123"; EnableQuantity false makes the after-care row fixed.
            this.shiftDocket.AddToAfterCare(new ShiftDocketAfterCareModel
            {
                ShiftDocketArrowBoardId = this.ShiftDocketArrowBoardId,
                Equipment = $"{this.ArrowBoardType} - {this.Rego}",
                Quantity = 1,
                EnableQuantity = false
            });
        }
    }
}
