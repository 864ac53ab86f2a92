using Xamarin.Forms;

namespace DorraNor.Pages.Checklist
{
    public partial class Checklist : ContentPage
    {
        private DataTemplate CreateOptionTemplate()
        {
            return new DataTemplate(() =>
            {
                var optionButton = new RadioButton
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                };
                // TwoWay so tapping writes Selected back to the option's data.
                optionButton.SetBinding(RadioButton.IsCheckedProperty, new Binding("Selected", BindingMode.TwoWay));
                optionButton.SetBinding(RadioButton.ContentProperty, new Binding("Text"));
                // Dynamic resource lets a theme change recolour existing buttons.
                optionButton.SetDynamicResource(RadioButton.TextColorProperty, "textcolor");
                // Binds to the container's context rather than the item's, since each option's own
                // context is its data item; CanEdit lives on the page-level context of slOptions.
                optionButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.CanEdit", source: slOptions));
                return optionButton;
            });
        }
    }
}
