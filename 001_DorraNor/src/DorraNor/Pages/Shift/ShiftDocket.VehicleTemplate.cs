/*
 * Builds a vehicle list row in code: a ViewCell whose vertical StackLayout shows type, rego and
 * driver labels, then a roof mounted arrow board question, then a separator. All values bind by
 * property name to whatever BindingContext the list gives the cell. Styles are attached by
 * resource key through SetStyle. The converter for the error message is looked up through
 * FindResource each time a cell is built.
 */
using DorraNor.Controls;
using DorraNor.MarkupExtensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Shift
{
    public partial class ShiftDocket : Xamarin.Forms.ContentPage
    {
        private sealed partial class VehicleCellTemplate
        {
            /// <summary>
            /// Each call creates a fresh cell and views with nothing shared between calls, so it
            /// can act as a template factory for every row.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var layout = new StackLayout();
                SetStyle(layout, "sl-listitem");
                layout.GestureRecognizers.Add(new TapGestureRecognizer());

                var typeTitle = new Label { Text = "Type" };
                SetStyle(typeTitle, "dt");
                layout.Children.Add(typeTitle);

                var typeValue = new Label();
                typeValue.SetBinding(Label.TextProperty, "VehicleType");
                SetStyle(typeValue, "dd");
                // The 10 unit bottom margin sets each value apart from the title label that
                // follows it.
                typeValue.Margin = new Thickness(0, 0, 0, 10);
                layout.Children.Add(typeValue);

                var regoTitle = new Label { Text = "Rego" };
                SetStyle(regoTitle, "dt");
                layout.Children.Add(regoTitle);

                var regoValue = new Label();
                regoValue.SetBinding(Label.TextProperty, "Rego");
                SetStyle(regoValue, "dd");
                regoValue.Margin = new Thickness(0, 0, 0, 10);
                layout.Children.Add(regoValue);

                var driverTitle = new Label { Text = "Driver" };
                SetStyle(driverTitle, "dt");
                layout.Children.Add(driverTitle);

                var driverValue = new Label();
                driverValue.SetBinding(Label.TextProperty, "Driver");
                SetStyle(driverValue, "dd");
                driverValue.Margin = new Thickness(0, 0, 0, 10);
                layout.Children.Add(driverValue);

                // Three auto-sized rows hold the required title, the Yes/No choices and the error
                // text, in that order.
                var arrowBoardGrid = new Grid();
                arrowBoardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                arrowBoardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                arrowBoardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The whole question block, error text included, is shown only while the bound
                // RoofMountedArrowBoard value is true.
                arrowBoardGrid.SetBinding(VisualElement.IsVisibleProperty, "RoofMountedArrowBoard");

                var arrowBoardLabel = new RequiredLabel();
                Grid.SetRow(arrowBoardLabel, 0);
                var displayLabel = new DisplayLabelMarkupExtension
                {
                    LabelKey = "RoofMountedArrowBoardUsed",
                    DefaultValue = "Roof Mounted Arrow Board Used",
                    Plural = false
                };
                // ProvideValue is called with a null service provider, so the label title is fixed
                // when the row is built and falls back to the default text when no label for the
                // key is found.
                arrowBoardLabel.Title = (string)((IMarkupExtension)displayLabel).ProvideValue(null);
                arrowBoardLabel.SetValue(RequiredLabel.RequiredProperty, true);
                SetStyle(arrowBoardLabel, "dt");
                arrowBoardGrid.Children.Add(arrowBoardLabel);

                var choices = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetRow(choices, 1);

                var usedButton = new RadioButton { Content = "Yes" };
                // Both radio buttons have the same parent, so Xamarin.Forms groups them: checking
                // one unchecks the other. Each button writes its own state back to its own
                // property through the two-way binding.
                usedButton.SetBinding(RadioButton.IsCheckedProperty, "RoofMountedArrowBoardUsed", BindingMode.TwoWay);
                choices.Children.Add(usedButton);

                var notUsedButton = new RadioButton { Content = "No" };
                notUsedButton.SetBinding(RadioButton.IsCheckedProperty, "RoofMountedArrowBoardNotUsed", BindingMode.TwoWay);
                choices.Children.Add(notUsedButton);
                arrowBoardGrid.Children.Add(choices);

                var selectionError = new Label { Text = "Please select Yes or No." };
                Grid.SetRow(selectionError, 2);
                // The error text is visible when the selection flag is false, because the
                // converter negates it. If no negateBoolean resource is found, the cast yields
                // null and the binding runs with no converter.
                selectionError.SetBinding(VisualElement.IsVisibleProperty, new Binding("ValidRoofMountedArrowBoardUsedSelection", converter: FindResource("negateBoolean") as IValueConverter));
                SetStyle(selectionError, "error");
                arrowBoardGrid.Children.Add(selectionError);
                layout.Children.Add(arrowBoardGrid);

                var separator = new BoxView();
                SetStyle(separator, "separator");
                layout.Children.Add(separator);

                cell.View = layout;
                return cell;
            }

            private static void SetStyle(VisualElement element, string key)
            {
                // A dynamic resource keeps the style linked to the key, so a later change to that
                // resource entry restyles elements already built.
                element.SetDynamicResource(VisualElement.StyleProperty, key);
            }

            /// <summary>
            /// Returns the application resource stored under the key, or null when there is no
            /// current application, no resource dictionary, or no entry for that key.
            /// </summary>
            private static object FindResource(string key)
            {
                object value = null;
                // If Current or Resources is null, the null-conditional skips the lookup and value
                // keeps its initial null.
                Application.Current?.Resources?.TryGetValue(key, out value);
                return value;
            }
        }
    }
}
