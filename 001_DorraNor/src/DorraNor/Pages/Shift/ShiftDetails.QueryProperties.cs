using DorraNor.Extensions;
using DorraNor.PageModels.Shift;
using Xamarin.Forms;

namespace DorraNor.Pages.Shift
{
    [QueryProperty(nameof(ShiftId), "shiftId")]
    [QueryProperty(nameof(ShiftEmployeeId), "shiftEmployeeId")]
    [QueryProperty(nameof(ReadOnly), "readOnly")]
    public partial class ShiftDetails : ContentPage
    {
	}
}
