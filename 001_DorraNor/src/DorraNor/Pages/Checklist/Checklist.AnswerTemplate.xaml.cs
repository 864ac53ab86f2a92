using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp.Views.Forms;
using SkiaSharp;

using DorraNor.Models;
using Microsoft.AppCenter.Analytics;

using DorraNor.Helpers;
using DorraNor.DependencyServices;
using Plugin.Media;
using Xamarin.Essentials;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;
using Newtonsoft.Json;

namespace DorraNor.Pages.Checklist
{
    /// <summary>
    /// A page that enables the user to view and edit checklists.
    /// </summary>
    public partial class Checklist : ContentPage
    {
    }
}
