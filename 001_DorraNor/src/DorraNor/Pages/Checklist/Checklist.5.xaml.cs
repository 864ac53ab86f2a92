using System.Collections.Generic;
using System.Linq;
using DorraNor.Bindings;
using DorraNor.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DorraNor.Pages.Checklist
{
    public partial class Checklist : global::Xamarin.Forms.ContentPage
    {
        private sealed partial class gy
        {
            internal object LoadDataTemplate()
            {
                var container = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Spacing = 5
                };
                // The template root gets its own name scope so each generated item keeps its names
                // apart from the page and from other items.
                NameScope.SetNameScope(container, new NameScope());
                container.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

                var header = new ChecklistAnswerHeader();
                header.SetBinding(BindableObject.BindingContextProperty, ".");
                container.Children.Add(header);

                var dateRow = new StackLayout { Orientation = StackOrientation.Horizontal };

                var datePicker = new ExtendedDatePicker { WidthRequest = 150 };
                datePicker.SetValue(ExtendedDatePicker.PlaceholderProperty, "");
                // Binds to the inner Value of DateValue, while the error label reads
                // DateValue.Errors, so the date and its validation come from the same object.
                datePicker.SetBinding(ExtendedDatePicker.NullableDateProperty, "DateValue.Value");
                datePicker.SetBinding(DatePicker.FormatProperty, "DisplayDateFormat");
                datePicker.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");

                var disabledState = new VisualState { Name = "Disabled" };
                disabledState.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = FindResource("colorSecondary", datePicker, dateRow, container)
                });
                var stateGroup = new VisualStateGroup();
                stateGroup.States.Add(disabledState);
                VisualStateManager.GetVisualStateGroups(datePicker).Add(stateGroup);
                dateRow.Children.Add(datePicker);

                var clearImage = new Image
                {
                    Source = "Delete.png",
                    WidthRequest = 36,
                    HeightRequest = 36
                };
                // The clear icon is hidden whenever editing is locked, matching the greyed-out
                // picker.
                clearImage.SetBinding(VisualElement.IsVisibleProperty, "CanEdit");
                var clearTap = new TapGestureRecognizer();
                clearTap.SetBinding(TapGestureRecognizer.CommandProperty, "ClearAnswerValueCommand");
                clearImage.GestureRecognizers.Add(clearTap);
                dateRow.Children.Add(clearImage);
                container.Children.Add(dateRow);

                var errorLabel = new Label();
                // Text and visibility each use their own converter on the same Errors value.
                errorLabel.SetBinding(Label.TextProperty, new Binding("DateValue.Errors",
                    converter: (IValueConverter)FindResource("FirstValidationErrorConverter", errorLabel, container)));
                errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DateValue.Errors",
                    converter: (IValueConverter)FindResource("ValidationErrorVisibilityConverter", errorLabel, container)));
                errorLabel.Style = (Style)FindResource("error", errorLabel, container);
                container.Children.Add(errorLabel);

                var footer = new ChecklistAnswerFooter();
                footer.SetBinding(BindableObject.BindingContextProperty, ".");
                container.Children.Add(footer);

                return container;
            }

            /// <summary>
            /// Looks up a resource by walking the given elements first, in the order passed, then
            /// parentValues, then the application resources. The first provider that has created
            /// its resources and holds the key wins. Throws KeyNotFoundException when no scope has
            /// the key.
            /// </summary>
            private object FindResource(string key, params object[] nearest)
            {
                // Closer elements are listed first so a key defined near the picker overrides the
                // same key defined further up.
                foreach (var owner in nearest.Concat(parentValues))
                {
                    // The IsResourcesCreated check skips elements whose resource dictionary was
                    // never made, so the lookup does not create an empty one for each element it
                    // passes.
                    if (owner is IResourcesProvider provider
                        && provider.IsResourcesCreated
                        && provider.Resources.TryGetValue(key, out var value))
                        return value;
                }

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
