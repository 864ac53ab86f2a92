using Xamarin.Forms;

namespace DorraNor.Pages.Shift
{
    public partial class ShiftDetails : ContentPage
    {
        private object LoadVehicleTemplate()
        {
            var stack = new StackLayout();
            stack.Style = FindStaticResource<Style>("sl-listitem");
            stack.GestureRecognizers.Add(new TapGestureRecognizer { NumberOfTapsRequired = 1 });

            var label1 = new Label();
            label1.SetBinding(Label.TextProperty, new Binding("Vehicle"));
            label1.Style = FindStaticResource<Style>("dd");
            label1.Margin = new Thickness(0, 0, 0, 10);
            stack.Children.Add(label1);

            var label2 = new Label();
            label2.SetBinding(Label.TextProperty, new Binding("OnProjectSiteText"));
            // The label hides itself through the converter when the warning text is absent, so the
            // row doesn't keep an empty bold line and its margin.
            label2.SetBinding(Label.IsVisibleProperty, new Binding("OnProjectSiteText",
                converter: FindStaticResource<IValueConverter>("StringToBooleanConverter")));
            label2.Style = FindStaticResource<Style>("error");
            label2.FontAttributes = FontAttributes.Bold;
            label2.Margin = new Thickness(0, 0, 0, 10);
            stack.Children.Add(label2);

            var label3 = new Label();
            label3.Text = "Driver";
            label3.Style = FindStaticResource<Style>("dt");
            stack.Children.Add(label3);

            var label4 = new Label();
            label4.SetBinding(Label.TextProperty, new Binding("Driver"));
            label4.Style = FindStaticResource<Style>("dd");
            label4.Margin = new Thickness(0, 0, 0, 10);
            stack.Children.Add(label4);

            var label5 = new Label();
            label5.SetBinding(Label.TextProperty, new Binding("TakePassengerDescription"));
            // The passenger line appears only when a description exists. Like the warning above,
            // its visibility follows the same bound text.
            label5.SetBinding(Label.IsVisibleProperty, new Binding("TakePassengerDescription",
                converter: FindStaticResource<IValueConverter>("StringToBooleanConverter")));
            label5.Style = FindStaticResource<Style>("dd");
            stack.Children.Add(label5);

            var boxView = new BoxView();
            boxView.Style = FindStaticResource<Style>("separator");
            stack.Children.Add(boxView);

            // The layout is wrapped in a ViewCell so the result can serve as the row of a list's
            // data template.
            var viewCell = new ViewCell();
            viewCell.View = stack;
            return viewCell;
        }

        /// <summary>
        /// Looks a key up in this page's resources first, then in the application's. The page wins
        /// when both define it. A key found in neither gives default(T), so a missing style or
        /// converter arrives as null. A value of the wrong type throws InvalidCastException.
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
