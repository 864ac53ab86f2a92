/*
 * Builds the header cell for each group on the shift details page: a styled label bound to the
 * group's Key, inside a stack with the background colour and bottom padding. Resources are looked
 * up on the page first, then on the application.
 */
using Xamarin.Forms;

namespace DorraNor.Pages.Shift
{
    public partial class ShiftDetails : ContentPage
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs for every header cell, so each one gets its own label and layout.
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    Style = (Style)FindStaticResource("groupheader")
                };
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
            // A page-level resource overrides an application-level one with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
