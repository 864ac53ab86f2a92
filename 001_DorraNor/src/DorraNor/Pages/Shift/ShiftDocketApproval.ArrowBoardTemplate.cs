/*
 * Builds the row template for arrow board entries on the docket approval page. Each row is a view
 * cell that stacks a caption and value label pair for the bound ArrowBoardType and Rego
 * properties, followed by a separator. Styles are looked up by key in the page's resources first,
 * then in the application's.
 */
using Xamarin.Forms;

namespace DorraNor.Pages.Shift
{
    public partial class ShiftDocketApproval : ContentPage
    {
        private DataTemplate CreateArrowBoardItemTemplate()
        {
            // The factory runs for each cell the list creates, so every row gets its own labels
            // and bindings.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Style = GetTemplateStyle("sl-listitem")
                };
                layout.GestureRecognizers.Add(new TapGestureRecognizer());

                layout.Children.Add(new Label
                {
                    Text = "Type",
                    Style = GetTemplateStyle("dt")
                });

                var typeLabel = new Label
                {
                    Style = GetTemplateStyle("dd"),
                    Margin = new Thickness(0, 0, 0, 10)
                };
                // The path is resolved against each row's BindingContext, which is the list item
                // for that row.
                typeLabel.SetBinding(Label.TextProperty, "ArrowBoardType");
                layout.Children.Add(typeLabel);

                layout.Children.Add(new Label
                {
                    Text = "Rego",
                    Style = GetTemplateStyle("dt")
                });

                var regoLabel = new Label
                {
                    Style = GetTemplateStyle("dd"),
                    Margin = new Thickness(0, 0, 0, 10)
                };
                regoLabel.SetBinding(Label.TextProperty, "Rego");
                layout.Children.Add(regoLabel);

                layout.Children.Add(new BoxView
                {
                    Style = GetTemplateStyle("separator")
                });

                return new ViewCell { View = layout };
            });
        }

        private Style GetTemplateStyle(string key)
        {
            // A page-level style overrides an application style with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;
            // If the key is missing from both dictionaries, the indexer throws rather than
            // returning null.
            return (Style)Application.Current.Resources[key];
        }
    }
}
