/*
 * Sets up a Shell page whose shiftDocketId and readOnly navigation query values are copied into
 * the ShiftDocketId and ReadOnly properties.
 */
using Newtonsoft.Json;
using System.Timers;
using System.Xml.Serialization;
using DorraNor.Models;
using DorraNor.Util;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace DorraNor.Pages.Shift
{
    [QueryProperty("ShiftDocketId", "shiftDocketId")]
    [QueryProperty("ReadOnly", "readOnly")]
    public partial class ShiftDocketApproval : ContentPage
    {
        #region constructor
        public ShiftDocketApproval()
        {
            // Builds the controls declared in the page's XAML, so it must run before any code
            // reads named elements.
            InitializeComponent();
        }
        #endregion
    }
}
