/*
 * Builds the shift docket page, one part of a partial class; Shell navigation passes its
 * "shiftDocketId" query parameter into the ShiftDocketId property.
 */
using Xamarin.Forms;
using DorraNor.Helpers;
using DorraNor.Service;
using DorraNor.Model;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Xamarin.Essentials;
using Plugin.Connectivity;
using DorraNor.LocalStorage;
using DorraNor.LocalModel;
using DorraNor.Resx;

namespace DorraNor.Pages.Shift
{
    [QueryProperty(nameof(ShiftDocketId), "shiftDocketId")]
    public partial class ShiftDocket : ContentPage
    {
        public string token;

        public ShiftDocket()
        {
            // Loads the XAML layout, so named controls stay null until this call returns.
            InitializeComponent();
        }
    }
}
