/*
 * Builds a Xamarin.Forms data template for list items. Each item becomes a two-row grid, with a
 * label bound to the item's ArrowBoard value above a thin separator box. Two helpers create the
 * label and the separator, and both take their styles from resource lookup.
 */
using Forms = Xamarin.Forms;

namespace DorraNor.Pages.Shift
{
    public partial class ShiftDetails : Forms.ContentPage
    {
        private Forms.DataTemplate CreateArrowBoardTemplate()
        {
            // The factory lambda runs for each templated item, so every item gets its own grid,
            // label and separator instead of sharing view instances.
            return new Forms.DataTemplate(() =>
            {
                var grid = new Forms.Grid
                {
                    Margin = new Forms.Thickness(0, 2, 0, 2),
                };
                grid.RowDefinitions.Add(new Forms.RowDefinition { Height = Forms.GridLength.Auto });
                // This fixed height of 2 sets the separator's thickness, whatever its style sets.
                grid.RowDefinitions.Add(new Forms.RowDefinition { Height = new Forms.GridLength(2) });
                grid.ColumnDefinitions.Add(new Forms.ColumnDefinition { Width = Forms.GridLength.Star });

                var title = CreateTitle();
                Forms.Grid.SetRow(title, 0);
                grid.Children.Add(title);

                var separator = CreateSeparator();
                Forms.Grid.SetRow(separator, 1);
                grid.Children.Add(separator);

                return grid;
            });
        }
        private Forms.Label CreateTitle()
        {
            // "dt" is an application style, so the lookup falls back to the application's resources.
            var label = new Forms.Label
            {
                Style = FindStaticResource<Forms.Style>("dt"),
                VerticalTextAlignment = Forms.TextAlignment.Center,
                Margin = new Forms.Thickness(0, 10, 0, 0),
            };
            // The path is resolved against each templated item's binding context.
            label.SetBinding(Forms.Label.TextProperty, new Forms.Binding("ArrowBoard"));
            return label;
        }
        private Forms.BoxView CreateSeparator()
        {
            return new Forms.BoxView
            {
                Style = FindStaticResource<Forms.Style>("separator")
            };
        }
    }
}
