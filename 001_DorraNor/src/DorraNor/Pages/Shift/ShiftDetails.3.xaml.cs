using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Shift
{
    [QueryProperty(nameof(ShiftId), "shiftId")]
    [QueryProperty(nameof(ShiftEmployeeId), "shiftEmployeeId")]
    [QueryProperty(nameof(ReadOnly), "readOnly")]
    public partial class ShiftDetails : ContentPage
    {
        /// <summary>
        /// Shell navigation fills ShiftId, ShiftEmployeeId and ReadOnly from the matching query
        /// keys.
        /// </summary>
        public ShiftDetails()
        {
            // Builds the XAML resources, including the worker row template, before anything binds
            // to them.
            InitializeComponent();
        }
    }
}
