/*
 * Builds, in code, the row template for after-care equipment items on the docket approval page.
 * Each row is a vertical stack of caption/value pairs, each bound to a property of the row's item,
 * and it ends in a separator. Styles and the date converter come from FindResource, which checks
 * the page's resources before the application's. The equipment-related captions come from
 * DisplayLabel, which runs a markup extension outside XAML.
 */
using DorraNor.MarkupExtensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Shift
{
    public partial class ShiftDocketApproval : ContentPage
    {
        private DataTemplate CreateAfterCareItemTemplate()
        {
            // The factory runs each time the list creates a cell, so each row gets its own
            // controls, and the bindings resolve against that row's BindingContext.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout { Style = (Style)FindResource("sl-listitem") };
                layout.GestureRecognizers.Add(new TapGestureRecognizer());

                layout.Children.Add(new Label
                {
                    Text = DisplayLabel("Equipment", "Equipment"),
                    Style = (Style)FindResource("dt")
                });

                var equipment = new Label { Style = (Style)FindResource("dd"), Margin = new Thickness(0, 0, 0, 10) };
                equipment.SetBinding(Label.TextProperty, "Equipment");
                layout.Children.Add(equipment);

                layout.Children.Add(new Label
                {
                    Text = "Qty",
                    Style = (Style)FindResource("dt")
                });

                var quantity = new Label { Style = (Style)FindResource("dd"), Margin = new Thickness(0, 0, 0, 10) };
                // The path goes through Quantity to its Value member rather than binding Quantity
                // directly.
                quantity.SetBinding(Label.TextProperty, "Quantity.Value");
                layout.Children.Add(quantity);

                layout.Children.Add(new Label
                {
                    Text = DisplayLabel("Equipment", "This replaces damaged or missing equipment", prefix: "This replaces damaged or missing"),
                    Style = (Style)FindResource("dt")
                });

                // The checkbox is disabled so it only shows the Replacement flag and cannot be
                // toggled here.
                var replacement = new CheckBox { IsEnabled = false, Margin = new Thickness(0, 0, 0, 10) };
                replacement.SetBinding(CheckBox.IsCheckedProperty, "Replacement");
                layout.Children.Add(replacement);

                layout.Children.Add(new Label
                {
                    Text = "Anticipated Pickup Date",
                    Style = (Style)FindResource("dt")
                });

                var pickupDate = new Label { Style = (Style)FindResource("dd"), Margin = new Thickness(0, 0, 0, 10) };
                // The date text goes through the DisplayDateConverter resource instead of the
                // value's default string form.
                pickupDate.SetBinding(Label.TextProperty, new Binding("PickupDate", converter: (IValueConverter)FindResource("DisplayDateConverter")));
                layout.Children.Add(pickupDate);

                layout.Children.Add(new Label
                {
                    Text = DisplayLabel("Equipment", "Equipment Taken From Vehicle", suffix: "Taken From Vehicle"),
                    Style = (Style)FindResource("dt")
                });

                var vehicleRego = new Label { Style = (Style)FindResource("dd"), Margin = new Thickness(0, 0, 0, 10) };
                vehicleRego.SetBinding(Label.TextProperty, "ShiftDocketVehicleRego");
                layout.Children.Add(vehicleRego);

                layout.Children.Add(new BoxView { Style = (Style)FindResource("separator") });

                return new ViewCell { View = layout };
            });
        }

        private object FindResource(string key)
        {
            // A page-level resource with the same key shadows the application one. If neither
            // dictionary has the key, the application indexer throws.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }

        private static string DisplayLabel(string labelKey, string defaultValue, string prefix = null, string suffix = null)
        {
            var extension = new DisplayLabelMarkupExtension
            {
                LabelKey = labelKey,
                DefaultValue = defaultValue
            };
            // Prefix and Suffix are set only when passed, so otherwise the extension keeps its own
            // defaults. For example, suffix "Taken From Vehicle" is set only for the vehicle
            // caption.
            if (prefix != null)
            {
                extension.Prefix = prefix;
            }
            if (suffix != null)
            {
                extension.Suffix = suffix;
            }

            // ProvideValue gets a null service provider because no XAML parser is involved, and
            // the result is cast to string.
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }
    }
}
