using Xamarin.Forms;

namespace DorraNor.Pages.Checklist
{
    public partial class Checklist : ContentPage
    {
        /// <summary>
        /// Builds the header shown above each section, so every header binds to that section's item
        /// rather than to the page.
        /// </summary>
        private DataTemplate CreateSectionHeaderTemplate()
        {
            //setup header template
            var headerTemplate = new DataTemplate(() =>
            {
                var header = new StackLayout() { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                header.SetBinding(StackLayout.IsVisibleProperty, new Binding("IsVisible"));
                var tapGestureRecognizer = new TapGestureRecognizer();
                // The header's binding context is the section item, so the command is looked up on
                // the binding context of the page element named "sectionHeader".
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SectionSelectedCommand", source:
                        this.FindByName<object>("sectionHeader")));
                // "." passes the whole section item as the parameter, so the command knows which
                // section was tapped.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                        header.GestureRecognizers.Add(tapGestureRecognizer);
                
                        Label label = new Label
                        {
                            HorizontalTextAlignment = TextAlignment.Center,
                            Style = (Style)Application.Current.Resources["section-header"],
                            FontAttributes = FontAttributes.Bold,
                        };

                label.SetBinding(Label.TextProperty, new Binding("SectionTitle"));
                header.Children.Add(label);
                // Turns the title to the error colour while IsValid is false, and drops back to
                // the style's colour once it changes.
                var trigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsValid"),
                    Value = false.ToString(),
                };

                trigger.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = Application.Current.Resources["errorcolor"],
                });

                label.Triggers.Add(trigger);
                var lineView = new BoxView()
                {
                    HeightRequest = 2,
                    Color = (Color)Application.Current.Resources["textcolor"]
                };

                // The underline is only visible while this section is Selected.
                lineView.SetBinding(BoxView.IsVisibleProperty, new Binding("Selected"));
                header.Children.Add(lineView);
                return header;
            });

            return headerTemplate;
        }
    }
}
