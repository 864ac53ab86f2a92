/*
 * Builds the shift docket page, a Xamarin.Forms content page; Shell navigation copies the
 * shiftDocketId query value into the ShiftDocketId property.
 */
using Xamarin.Forms;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Interactive;
using DorraNor.HelperClasses;
using DorraNor.Helpers;
using Syncfusion.Pdf.Graphics;
using DorraNor.HelperClasses.Database;
using Xamarin.Essentials;
using DorraNor.Pages.Controls;

namespace DorraNor.Pages.Shift
{
    [QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]

    public partial class ShiftDocket : ContentPage
    {
        #region Constructor
        public ShiftDocket()
        {
            // Loads the XAML-declared layout, so named controls stay null until this call runs.
            InitializeComponent();
            
        }
        #endregion
    }
}
