using System.Net.Http;
using Xamarin.Forms;
using RennoNia.Models;
using RennoNia.Services;
using DorraNor.MVVMHelpers;
using DorraNor.Services;
using DorraNor.Utils;
using DorraNor.ViewModels.Shift;
using static Syncfusion.Licensing.SyncfusionLicenseProvider;
using Xamarin.Essentials;
using System.Timers;
using DorraNor.Utils.Analytics;
using DorraNor.Entities;
using DorraNor.Entities.Checklist;
using DorraNor.Enums;
using DorraNor.Models;
using RennoNia.DataStore;
using SignaturePad.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Shift
{
    [QueryProperty
    (
        nameof(ShiftId),
        "shiftId"
    )]
    [QueryProperty
    (
        nameof(ShiftEmployeeId),
        "shiftEmployeeId"
    )]
    [QueryProperty
    (
        nameof(ReadOnly),
        "readOnly"
    )]
    public partial class ShiftDetails : ContentPage
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs once per group header, so each group gets its own label and layout.
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    Style = (Style)FindStaticResource("groupheader")
                };
                // Binds to "Key", so each group in the list's item source must expose a Key
                // property, as IGrouping does, for the header text.
                headerLabel.SetBinding(Label.TextProperty, "Key");

                var headerLayout = new StackLayout
                {
                    BackgroundColor = (Color)FindStaticResource("bgcolor"),
                    Padding = new Thickness(0, 0, 0, 10)
                };
                headerLayout.Children.Add(headerLabel);

                return new ViewCell
                {
                    View = headerLayout
                };
            });
        }

        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Falls back to the app-wide dictionary when the page's own Resources lack the key;
            // the indexer throws KeyNotFoundException if neither defines it, so "groupheader" and
            // "bgcolor" must exist somewhere.
            return Application.Current.Resources[key];
        }
    }
}
