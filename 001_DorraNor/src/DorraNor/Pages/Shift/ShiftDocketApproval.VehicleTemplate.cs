/*
 * Builds in code the list-cell template for vehicle entries on the shift docket approval page,
 * taking named styles from the page's resources first and then from the application's. Each cell
 * stacks three bound caption/value label pairs, a yes/no block for the roof mounted arrow board,
 * and a separator. The factory runs each time a cell is created, so every style lookup repeats per
 * cell.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorraNor.MarkupExtensions;

namespace DorraNor.Pages.Shift
{
    public partial class ShiftDocketApproval : ContentPage
    {
        /// <summary>
        /// Page resources win over application resources for the same key. A key found in neither
        /// gives null, which leaves the element's style unset. A non-Style value under the key
        /// throws on the cast.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var localValue))
                return (Style)localValue;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return (Style)appValue;

            return null;
        }

        private DataTemplate CreateVehicleItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemLayout = new StackLayout { Style = FindStyle("sl-listitem") };
                itemLayout.GestureRecognizers.Add(new TapGestureRecognizer());

                itemLayout.Children.Add(new Label { Text = "Type", Style = FindStyle("dt") });
                var typeLabel = new Label { Style = FindStyle("dd"), Margin = new Thickness(0, 0, 0, 10) };
                typeLabel.SetBinding(Label.TextProperty, "VehicleType");
                itemLayout.Children.Add(typeLabel);

                itemLayout.Children.Add(new Label { Text = "Rego", Style = FindStyle("dt") });
                var regoLabel = new Label { Style = FindStyle("dd"), Margin = new Thickness(0, 0, 0, 10) };
                regoLabel.SetBinding(Label.TextProperty, "Rego");
                itemLayout.Children.Add(regoLabel);

                itemLayout.Children.Add(new Label { Text = "Driver", Style = FindStyle("dt") });
                var driverLabel = new Label { Style = FindStyle("dd"), Margin = new Thickness(0, 0, 0, 10) };
                driverLabel.SetBinding(Label.TextProperty, "Driver");
                itemLayout.Children.Add(driverLabel);

                var arrowBoardGrid = new Grid { Margin = new Thickness(0, 0, 0, 10) };
                arrowBoardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                arrowBoardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                arrowBoardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The arrow-board block only shows when the item's RoofMountedArrowBoard value is
                // true.
                arrowBoardGrid.SetBinding(VisualElement.IsVisibleProperty, "RoofMountedArrowBoard");

                var arrowBoardText = new DisplayLabelMarkupExtension
                {
                    LabelKey = "RoofMountedArrowBoardUsed",
                    DefaultValue = "Roof Mounted Arrow Board Used",
                    Plural = false
                };
                // The heading text is computed from the extension once, when the cell is built,
                // and is a plain string rather than a binding, so it won't change afterwards.
                var arrowBoardHeading = new Label
                {
                    Text = (string)((IMarkupExtension)arrowBoardText).ProvideValue(null),
                    Style = FindStyle("dt")
                };
                arrowBoardGrid.Children.Add(arrowBoardHeading, 0, 0);

                var arrowBoardValue = new Label { Text = "No", Style = FindStyle("dd") };
                // The value shows No by default and Yes only while RoofMountedArrowBoardUsed
                // matches "True". When the condition stops matching, the setter is undone and No
                // returns.
                var usedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("RoofMountedArrowBoardUsed"),
                    Value = "True"
                };
                usedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "Yes" });
                arrowBoardValue.Triggers.Add(usedTrigger);
                // The heading sits in row 0 and the value in row 1 of the single star-width
                // column.
                arrowBoardGrid.Children.Add(arrowBoardValue, 0, 1);

                itemLayout.Children.Add(arrowBoardGrid);

                itemLayout.Children.Add(new BoxView { Style = FindStyle("separator") });

                // The item layout is wrapped in a ViewCell because a list item template must
                // produce a cell rather than a bare view.
                return new ViewCell { View = itemLayout };
            });
        }
    }
}
