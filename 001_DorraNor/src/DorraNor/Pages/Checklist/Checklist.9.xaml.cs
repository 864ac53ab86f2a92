using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Checklist
{
    public partial class Checklist : ContentPage
    {
        /// <summary>
        /// Builds one row per answer choice; the row's BindingContext is the choice, so "Selected"
        /// and "Text" resolve against it.
        /// </summary>
        private DataTemplate CreateChoiceTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // Both columns size to content, so the label sits right after the tick box.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                var cbox = new CheckBox
                {
                    VerticalOptions = LayoutOptions.Center
                };
                cbox.SetBinding(CheckBox.IsCheckedProperty, new Binding("Selected"));
                // Editability comes from the page-level item behind slChoices, not the choice,
                // because the choice's own context has no CanEdit.
                cbox.SetBinding(CheckBox.IsEnabledProperty, new Binding("BindingContext.CanEdit", source: slChoices));
                // Only a "Disabled" state is declared, so the secondary colour applies while
                // CanEdit is false; the lookup throws at template creation if "colorSecondary" is
                // missing.
                VisualStateManager.GetVisualStateGroups(cbox).Add(
               new VisualStateGroup
               {
                   States =
                   {
                       new VisualState
                       {
                           Name = "Disabled",
                           Setters =
                           {
                               new Setter
                               {
                                   Property = CheckBox.ColorProperty,
                                   Value    = (Color) Application.Current.Resources["colorSecondary"]
                               }
                           }
                       }
                   }
               });
                grid.Children.Add(cbox);
                Grid.SetColumn(cbox, 0);
                var lbl = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                lbl.SetBinding(Label.TextProperty, new Binding("Text"));
                grid.Children.Add(lbl);
                Grid.SetColumn(lbl, 1);
                return grid;
            });
        }
    }
}
