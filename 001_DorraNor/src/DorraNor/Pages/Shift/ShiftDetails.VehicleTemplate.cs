/*
 * Builds, in code, the list cell for one vehicle entry on the shift details page. The cell is a
 * ViewCell wrapping a styled stack of labels bound to the item's Vehicle, OnProjectSiteText,
 * Driver and TakePassengerDescription properties, and it ends in a separator. Every style and
 * converter is fetched through FindStaticResource, which checks the page's resources before the
 * application's, so a page-level key of the same name wins.
 */
using Xamarin.Forms;

namespace DorraNor.Pages.Shift
{
    public partial class ShiftDetails : ContentPage
    {
        /// <summary>
        /// Each call builds a new cell, and its bindings resolve against whatever binding context
        /// that cell is later given.
        /// </summary>
        private object LoadVehicleTemplate()
        {
            var stack = new StackLayout();
            stack.Style = FindStaticResource<Style>("sl-listitem");
            stack.GestureRecognizers.Add(new TapGestureRecognizer { NumberOfTapsRequired = 1 });

            var vehicleLabel = new Label();
            vehicleLabel.SetBinding(Label.TextProperty, new Binding("Vehicle"));
            vehicleLabel.Style = FindStaticResource<Style>("dd");
            vehicleLabel.Margin = new Thickness(0, 0, 0, 10);
            stack.Children.Add(vehicleLabel);

            var onProjectSiteLabel = new Label();
            onProjectSiteLabel.SetBinding(Label.TextProperty, new Binding("OnProjectSiteText"));
            // Visibility follows whatever the converter returns for the text, so a hidden label
            // takes no space in the stack; the passenger line below uses the same pattern.
            onProjectSiteLabel.SetBinding(Label.IsVisibleProperty, new Binding("OnProjectSiteText",
                converter: FindStaticResource<IValueConverter>("StringToBooleanConverter")));
            onProjectSiteLabel.Style = FindStaticResource<Style>("error");
            onProjectSiteLabel.FontAttributes = FontAttributes.Bold;
            onProjectSiteLabel.Margin = new Thickness(0, 0, 0, 10);
            stack.Children.Add(onProjectSiteLabel);

            var driverCaption = new Label();
            driverCaption.Text = "Driver";
            driverCaption.Style = FindStaticResource<Style>("dt");
            stack.Children.Add(driverCaption);

            var driverLabel = new Label();
            driverLabel.SetBinding(Label.TextProperty, new Binding("Driver"));
            driverLabel.Style = FindStaticResource<Style>("dd");
            driverLabel.Margin = new Thickness(0, 0, 0, 10);
            stack.Children.Add(driverLabel);

            var passengerLabel = new Label();
            passengerLabel.SetBinding(Label.TextProperty, new Binding("TakePassengerDescription"));
            passengerLabel.SetBinding(Label.IsVisibleProperty, new Binding("TakePassengerDescription",
                converter: FindStaticResource<IValueConverter>("StringToBooleanConverter")));
            passengerLabel.Style = FindStaticResource<Style>("dd");
            stack.Children.Add(passengerLabel);

            var boxView = new BoxView();
            boxView.Style = FindStaticResource<Style>("separator");
            stack.Children.Add(boxView);

            var viewCell = new ViewCell();
            viewCell.View = stack;
            return viewCell;
        }

        /// <summary>
        /// Page resources are searched first, then the application's. A key found in neither yields
        /// default(T), which is null for styles and converters, and a value of another type makes
        /// the cast throw InvalidCastException.
        /// </summary>
        private T FindStaticResource<T>(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (T)value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return (T)value;
            return default(T);
        }
    }
}
