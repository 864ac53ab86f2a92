/*
 * Builds in code the list cell for one after-care entry on the shift docket page. It holds an
 * equipment choice with quantity, a replacement flag, an anticipated pickup date, the source
 * vehicle and a remove button. Unsourced bindings resolve against the row item set as the cell's
 * binding context. The two pickers read their option lists from the binding context of
 * AfterCaresList instead. The row's EnableQuantity flag switches the equipment and quantity fields
 * between editable controls and read-only labels. It also shows or hides the vehicle section.
 */
using DorraNor.Bindings;
using DorraNor.Controls;
using DorraNor.MarkupExtensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Shift
{
    public partial class ShiftDocket : ContentPage
    {
        /// <summary>
        /// Each call creates a new set of controls and a new cell, so every row gets its own
        /// instances and its own name scope.
        /// </summary>
        private CustomCell LoadAfterCareTemplate()
        {
            var equipmentTitle = new RequiredLabel
            {
                Title = GetDisplayLabel(new DisplayLabelMarkupExtension { LabelKey = "Equipment", DefaultValue = "Equipment" }),
                Style = (Style)Application.Current.Resources["dt"]
            };
            // The title's Required state follows EnableQuantity, so it tracks whether the editable
            // picker is shown.
            equipmentTitle.SetBinding(RequiredLabel.RequiredProperty, "EnableQuantity");

            var equipmentPicker = new Picker
            {
                Title = "---Select---",
                ItemDisplayBinding = new Binding("Text"),
                Style = (Style)Application.Current.Resources["selectpicker"],
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The source is the list view itself, so the path starts at BindingContext to reach
            // the page-level model. Every row therefore shares one Equipments option list, and row
            // items do not need to carry one.
            equipmentPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("BindingContext.Equipments", source: AfterCaresList));
            // Binds to the Value inside SelectedEquipment because the same wrapper also exposes
            // the Errors that feed equipmentError below.
            equipmentPicker.SetBinding(Picker.SelectedItemProperty, "SelectedEquipment.Value");
            equipmentPicker.SetBinding(VisualElement.IsVisibleProperty, "EnableQuantity");

            // The parameter string is all that tells the shared ClearAfterCareCommand which field
            // was tapped. The same command is bound below with "PickupDate" and
            // "ShiftDocketVehicle", so these strings must match what the command expects.
            var clearEquipmentTap = new TapGestureRecognizer { CommandParameter = "Equipment" };
            clearEquipmentTap.SetBinding(TapGestureRecognizer.CommandProperty, "ClearAfterCareCommand");
            var clearEquipmentImage = new Image
            {
                Source = ImageSource.FromFile("Delete"),
                Style = (Style)Application.Current.Resources["icondelete"],
                GestureRecognizers = { clearEquipmentTap }
            };
            // The clear icon is shown only alongside the editable picker.
            clearEquipmentImage.SetBinding(VisualElement.IsVisibleProperty, "EnableQuantity");

            var equipmentText = new Label
            {
                Style = (Style)Application.Current.Resources["dd"]
            };
            // Read-only text comes from Equipment, a separate property from the SelectedEquipment
            // used by the picker.
            equipmentText.SetBinding(Label.TextProperty, "Equipment");
            // negateBoolean makes this label visible exactly when the picker is hidden. With
            // EnableQuantity true, the picker and icon show and this text is hidden; with false,
            // only the text shows.
            equipmentText.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableQuantity", converter: (IValueConverter)Application.Current.Resources["negateBoolean"]));

            var equipmentRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 2,
                Children =
                {
                    equipmentPicker,
                    clearEquipmentImage,
                    equipmentText
                }
            };

            var equipmentError = new Label
            {
                Style = (Style)Application.Current.Resources["error"]
            };
            // Shows only the first message from the Errors collection.
            equipmentError.SetBinding(Label.TextProperty, new Binding("SelectedEquipment.Errors", converter: (IValueConverter)Application.Current.Resources["FirstValidationErrorConverter"]));
            // A second converter over the same Errors decides visibility, so the error line takes
            // no space when there is nothing to report.
            equipmentError.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedEquipment.Errors", converter: (IValueConverter)Application.Current.Resources["ValidationErrorVisibilityConverter"]));

            var quantityTitle = new RequiredLabel
            {
                Title = "Qty",
                Style = (Style)Application.Current.Resources["dt"],
                Margin = new Thickness(0, 10, 0, 0)
            };
            quantityTitle.SetBinding(RequiredLabel.RequiredProperty, "EnableQuantity");

            var quantityEntry = new CustomEntry
            {
                Keyboard = Keyboard.Numeric
            };
            // The entry and quantityText both bind to Quantity.Value, and EnableQuantity and its
            // negation decide which of the two is visible.
            quantityEntry.SetBinding(Entry.TextProperty, "Quantity.Value");
            quantityEntry.SetBinding(VisualElement.IsVisibleProperty, "EnableQuantity");

            var quantityText = new Label
            {
                Style = (Style)Application.Current.Resources["dd"]
            };
            quantityText.SetBinding(Label.TextProperty, "Quantity.Value");
            quantityText.SetBinding(VisualElement.IsVisibleProperty, new Binding("EnableQuantity", converter: (IValueConverter)Application.Current.Resources["negateBoolean"]));

            var quantityError = new Label
            {
                Style = (Style)Application.Current.Resources["error"]
            };
            quantityError.SetBinding(Label.TextProperty, new Binding("Quantity.Errors", converter: (IValueConverter)Application.Current.Resources["FirstValidationErrorConverter"]));
            quantityError.SetBinding(VisualElement.IsVisibleProperty, new Binding("Quantity.Errors", converter: (IValueConverter)Application.Current.Resources["ValidationErrorVisibilityConverter"]));

            // Built from the same label key as the equipment title, with a prefix added.
            var replacementTitle = new Label
            {
                Text = GetDisplayLabel(new DisplayLabelMarkupExtension
                {
                    LabelKey = "Equipment",
                    DefaultValue = "Equipment",
                    Prefix = "This replaces damaged or missing"
                }),
                Style = (Style)Application.Current.Resources["dt"],
                Margin = new Thickness(0, 10, 0, 0)
            };

            // Unlike the equipment and quantity fields, the replacement flag has no EnableQuantity
            // binding and stays editable in both modes.
            var replacementCheck = new CheckBox();
            replacementCheck.SetBinding(CheckBox.IsCheckedProperty, "Replacement");

            var pickupDateTitle = new Label
            {
                Text = "Anticipated Pickup Date",
                Style = (Style)Application.Current.Resources["dt"],
                Margin = new Thickness(0, 10, 0, 0)
            };

            // The StyleId matches the name registered in the cell's name scope at the end of this
            // method.
            var pickupDate = new ExtendedDatePicker
            {
                Placeholder = "",
                WidthRequest = 130,
                HeightRequest = 50,
                StyleId = "pickupDate"
            };
            // Binds the nullable date, so the row can hold no pickup date; the clear icon next to
            // it sends "PickupDate" to the shared command.
            pickupDate.SetBinding(ExtendedDatePicker.NullableDateProperty, "PickupDate");
            // The display format comes from the row item, not from a fixed string.
            pickupDate.SetBinding(DatePicker.FormatProperty, "DisplayDateFormat");

            var clearPickupDateTap = new TapGestureRecognizer { CommandParameter = "PickupDate" };
            clearPickupDateTap.SetBinding(TapGestureRecognizer.CommandProperty, "ClearAfterCareCommand");

            // The delete image here has no visibility binding, so clearing the date is possible
            // whatever EnableQuantity is.
            var pickupDateRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 2,
                Children =
                {
                    pickupDate,
                    new Image
                    {
                        Source = ImageSource.FromFile("Delete"),
                        Style = (Style)Application.Current.Resources["icondelete"],
                        GestureRecognizers = { clearPickupDateTap }
                    }
                }
            };

            var vehicleTitle = new Label
            {
                Text = GetDisplayLabel(new DisplayLabelMarkupExtension
                {
                    LabelKey = "Equipment",
                    DefaultValue = "Equipment",
                    Suffix = "Taken From Vehicle"
                }),
                Style = (Style)Application.Current.Resources["dt"],
                Margin = new Thickness(0, 10, 0, 0)
            };
            // The vehicle title and row have no read-only counterpart, so with EnableQuantity
            // false the vehicle section disappears entirely.
            vehicleTitle.SetBinding(VisualElement.IsVisibleProperty, "EnableQuantity");

            var vehiclePicker = new Picker
            {
                ItemDisplayBinding = new Binding("Text"),
                Style = (Style)Application.Current.Resources["selectpicker"],
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            vehiclePicker.SetBinding(Picker.ItemsSourceProperty, new Binding("BindingContext.ShiftDocketVehicleItems", source: AfterCaresList));
            // Binds the selection directly, with no Value/Errors wrapper, so there is no error
            // label for the vehicle.
            vehiclePicker.SetBinding(Picker.SelectedItemProperty, "SelectedShiftDocketVehicle");

            var clearVehicleTap = new TapGestureRecognizer { CommandParameter = "ShiftDocketVehicle" };
            clearVehicleTap.SetBinding(TapGestureRecognizer.CommandProperty, "ClearAfterCareCommand");

            var vehicleRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 2,
                Children =
                {
                    vehiclePicker,
                    new Image
                    {
                        Source = ImageSource.FromFile("Delete"),
                        Style = (Style)Application.Current.Resources["icondelete"],
                        GestureRecognizers = { clearVehicleTap }
                    }
                }
            };
            // Visibility is set on the whole row, so the picker and its clear icon hide together.
            vehicleRow.SetBinding(VisualElement.IsVisibleProperty, "EnableQuantity");

            var removeButton = new Button
            {
                Text = "Remove",
                Style = (Style)Application.Current.Resources["btn-default"],
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 100
            };
            // No command parameter is set; the command is taken from the row's own binding
            // context.
            removeButton.SetBinding(Button.CommandProperty, "RemoveAfterCareCommand");

            // The order of these children is the top-to-bottom order in the cell, with the
            // separator closing each entry.
            var cell = new CustomCell
            {
                View = new StackLayout
                {
                    Style = (Style)Application.Current.Resources["sl-listitem"],
                    Children =
                    {
                        equipmentTitle,
                        equipmentRow,
                        equipmentError,
                        quantityTitle,
                        quantityEntry,
                        quantityText,
                        quantityError,
                        replacementTitle,
                        replacementCheck,
                        pickupDateTitle,
                        pickupDateRow,
                        vehicleTitle,
                        vehicleRow,
                        removeButton,
                        new BoxView
                        {
                            Style = (Style)Application.Current.Resources["separator"]
                        }
                    }
                }
            };

            // A fresh scope per cell keeps the name "pickupDate" unique within each row, so
            // repeated cells do not collide when it is registered.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            ((INameScope)nameScope).RegisterName("pickupDate", pickupDate);

            return cell;
        }

        /// <summary>
        /// Resolves the display label for the three "Equipment" keyed titles, with or without a
        /// prefix or suffix.
        /// </summary>
        private static string GetDisplayLabel(DisplayLabelMarkupExtension extension)
        {
            // Calls the markup extension directly outside XAML, passing no service provider. The
            // cast throws if the extension returns a non-string value.
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }
    }
}
