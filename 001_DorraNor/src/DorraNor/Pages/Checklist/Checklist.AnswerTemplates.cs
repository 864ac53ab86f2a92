/*
 * Builds the checklist answer views in code, one view tree per kind of answer, each bound to a
 * single answer object. Most of them stack a shared header, a type-specific input, a validation
 * label and a shared footer in a vertical StackLayout. The input binds IsEnabled to CanEdit and
 * carries a Normal/Disabled visual state group whose Disabled setter reads colorSecondary. The
 * validation label reads the matching Errors path through resource converters. The Load methods
 * and CreateBooleanAnswerView return a view directly, while the other Create methods return
 * DataTemplates whose factory builds a fresh tree each time the template is used. Most resource
 * lookups go through FindResource, which tries the page's dictionary before the application's.
 */
using System;
using DorraNor.Behaviors;
using DorraNor.Bindings;
using DorraNor.Controls;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DorraNor.Pages.Checklist
{
    /// <summary>
    /// The answer templates of the checklist page, one builder per question type (the text template
    /// is AnswerTemplate in Checklist.xaml), and the section header template.
    /// </summary>
    public partial class Checklist
    {
        #region data templates

        /// <summary>
        /// Builds the multi-line text answer: header, an Editor on TextValue.Value, the error label
        /// for TextValue.Errors, then the footer. All bindings are path strings resolved against
        /// whatever answer object becomes the layout's binding context.
        /// </summary>
        private View LoadEditorTemplate()
        {
            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5d
            };
            // Hiding the outer layout hides header, input, error and footer together, so an answer
            // whose IsVisible is false takes no space in the list.
            layout.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

            var header = new ChecklistAnswerHeader();
            // Binding the BindingContext to "." hands the header the same answer object the layout
            // holds, so the header's own bindings resolve against the answer.
            header.SetBinding(BindableObject.BindingContextProperty, ".");
            layout.Children.Add(header);

            var editor = new Editor
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            editor.SetBinding(Editor.TextProperty, "TextValue.Value");
            // The height comes from the answer's EditorHeight, so a change to that value resizes
            // this Editor without rebuilding the view.
            editor.SetBinding(VisualElement.HeightRequestProperty, "EditorHeight");
            editor.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");

            // The visual state manager moves the Editor to "Disabled" when CanEdit makes IsEnabled
            // false, and the setter paints the colorSecondary background. The empty "Normal" state
            // is what removes that background again once editing is allowed. FindResource runs
            // here, at build time, so a missing key fails when the view is created rather than
            // when it is disabled.
            var disabledState = new VisualState { Name = "Disabled" };
            disabledState.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = FindResource("colorSecondary")
            });
            var stateGroup = new VisualStateGroup();
            stateGroup.States.Add(new VisualState { Name = "Normal" });
            stateGroup.States.Add(disabledState);
            VisualStateManager.GetVisualStateGroups(editor).Add(stateGroup);
            layout.Children.Add(editor);

            var errorLabel = new Label();
            // Text and visibility both read TextValue.Errors, each through its own converter
            // resource. The explicit cast throws at build time if the resource under that key is
            // not an IValueConverter.
            errorLabel.SetBinding(Label.TextProperty, new Binding("TextValue.Errors",
                converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TextValue.Errors",
                converter: (IValueConverter)FindResource("ValidationErrorVisibilityConverter")));
            errorLabel.Style = (Style)FindResource("error");
            layout.Children.Add(errorLabel);

            var footer = new ChecklistAnswerFooter();
            footer.SetBinding(BindableObject.BindingContextProperty, ".");
            layout.Children.Add(footer);

            return layout;
        }

		/// <summary>
		/// Builds the number answer the same way as the editor answer, with an Entry in place of
		/// the Editor and the NumberValue paths in place of TextValue.
		/// </summary>
		object LoadNumberTemplate ()
		{
			var root = new StackLayout ();
			root.SetBinding (VisualElement.IsVisibleProperty, "IsVisible");
			root.HorizontalOptions = LayoutOptions.FillAndExpand;
			root.VerticalOptions = LayoutOptions.StartAndExpand;
			root.Orientation = StackOrientation.Vertical;
			root.Spacing = 5.0;

			var checklistAnswerHeader = new ChecklistAnswerHeader ();
			checklistAnswerHeader.SetBinding (BindableObject.BindingContextProperty, ".");
			root.Children.Add (checklistAnswerHeader);

			var entry = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand };
			// Keyboard.Numeric only selects the on-screen keyboard. The bound value still arrives
			// as the entry's text through NumberValue.Value, so any check on the content comes
			// from NumberValue.Errors.
			entry.Keyboard = Keyboard.Numeric;
			entry.SetBinding (Entry.TextProperty, "NumberValue.Value");
			entry.SetBinding (VisualElement.IsEnabledProperty, "CanEdit");
			var state = new VisualState () { Name = "Disabled" };
			var setter = new Setter () { Property = VisualElement.BackgroundColorProperty };
			setter.Value = FindResource ("colorSecondary");
			state.Setters.Add (setter);
			var group = new VisualStateGroup ();
			group.States.Add (new VisualState () { Name = "Normal" });
			group.States.Add (state);
			VisualStateManager.GetVisualStateGroups (entry).Add (group);
			root.Children.Add (entry);

			var label = new Label ();
			label.SetBinding (Label.TextProperty, new Binding ("NumberValue.Errors", converter: (IValueConverter)FindResource ("FirstValidationErrorConverter")));
			label.SetBinding (VisualElement.IsVisibleProperty, new Binding ("NumberValue.Errors", converter: (IValueConverter)FindResource ("ValidationErrorVisibilityConverter")));
			label.Style = (Style)FindResource ("error");
			root.Children.Add (label);

			var checklistAnswerFooter = new ChecklistAnswerFooter ();
			checklistAnswerFooter.SetBinding (BindableObject.BindingContextProperty, ".");
			root.Children.Add (checklistAnswerFooter);
			return root;
		}

        /// <summary>
        /// Builds the drop-down answer: a Picker over the answer's choices, with the error label
        /// bound to SelectedChoice.Errors.
        /// </summary>
        object LoadDropDownListTemplate()
        {
            var answerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5d
            };
            answerLayout.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

            var header = new ChecklistAnswerHeader();
            header.SetBinding(BindableObject.BindingContextProperty, ".");
            answerLayout.Children.Add(header);

            // The Title is the prompt the Picker shows while SelectedChoice.Value matches no item.
            var picker = new Picker
            {
                Title = "---Select---"
            };
            // The items come from AnswerChoices.Value, and ItemDisplayBinding shows each item's
            // Text property. The selection travels through SelectedChoice.Value, so the items
            // source and the selected item must be the same objects for the selection to show.
            picker.SetBinding(Picker.ItemsSourceProperty, "AnswerChoices.Value");
            picker.ItemDisplayBinding = new Binding("Text");
            picker.SetBinding(Picker.SelectedItemProperty, "SelectedChoice.Value");
            picker.Style = (Style)FindResource("selectpicker");
            picker.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");

            // The greyed background applies whenever CanEdit is false; the empty Normal state
            // removes it when CanEdit is true again.
            var disabledState = new VisualState { Name = "Disabled" };
            disabledState.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = FindResource("colorSecondary")
            });
            var stateGroup = new VisualStateGroup();
            stateGroup.States.Add(new VisualState { Name = "Normal" });
            stateGroup.States.Add(disabledState);
            VisualStateManager.GetVisualStateGroups(picker).Add(stateGroup);
            answerLayout.Children.Add(picker);

            var errorLabel = new Label();
            errorLabel.SetBinding(Label.TextProperty, new Binding("SelectedChoice.Errors",
                converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedChoice.Errors",
                converter: (IValueConverter)FindResource("ValidationErrorVisibilityConverter")));
            errorLabel.Style = (Style)FindResource("error");
            answerLayout.Children.Add(errorLabel);

            var footer = new ChecklistAnswerFooter();
            footer.SetBinding(BindableObject.BindingContextProperty, ".");
            answerLayout.Children.Add(footer);

            return answerLayout;
        }

        /// <summary>
        /// Builds the time answer: a time picker with a clear image beside it in a horizontal row,
        /// then the error label for TimeValue.Errors and the footer.
        /// </summary>
        private object LoadTimeTemplate()
        {
            var answerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5d
            };
            answerLayout.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

            var header = new ChecklistAnswerHeader();
            header.SetBinding(BindableObject.BindingContextProperty, ".");
            answerLayout.Children.Add(header);

            var timeLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            var timePicker = new ExtendedTimePicker();
            // The placeholder is set to an empty string and the time is bound to the nullable
            // NullableTime property rather than TimePicker.Time, so TimeValue.Value can hold no
            // time.
            timePicker.SetValue(ExtendedTimePicker.PlaceholderProperty, "");
            timePicker.SetBinding(ExtendedTimePicker.NullableTimeProperty, "TimeValue.Value");
            // The display format comes from the answer's DisplayTimeFormat, and the fixed
            // WidthRequest of 100 leaves room in the row for the 36-unit clear image.
            timePicker.SetBinding(TimePicker.FormatProperty, "DisplayTimeFormat");
            timePicker.WidthRequest = 100d;
            timePicker.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");

            var disabledState = new VisualState { Name = "Disabled" };
            disabledState.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = FindResource("colorSecondary")
            });
            var stateGroup = new VisualStateGroup();
            stateGroup.States.Add(new VisualState { Name = "Normal" });
            stateGroup.States.Add(disabledState);
            VisualStateManager.GetVisualStateGroups(timePicker).Add(stateGroup);
            timeLayout.Children.Add(timePicker);

            // ImageSourceConverter turns the file name into an image source. The date template
            // gets the same result from the implicit string-to-ImageSource conversion.
            var clearImage = new Image
            {
                Source = new ImageSourceConverter().ConvertFromInvariantString("Delete.png") as ImageSource,
                WidthRequest = 36d,
                HeightRequest = 36d
            };
            // The clear image shows only while CanEdit is true, and a tap runs the answer's
            // ClearAnswerValueCommand. When the answer cannot be edited there is therefore no way
            // to empty the value from this row.
            clearImage.SetBinding(VisualElement.IsVisibleProperty, "CanEdit");
            var clearTap = new TapGestureRecognizer();
            clearTap.SetBinding(TapGestureRecognizer.CommandProperty, "ClearAnswerValueCommand");
            clearImage.GestureRecognizers.Add(clearTap);
            timeLayout.Children.Add(clearImage);

            answerLayout.Children.Add(timeLayout);

            var errorLabel = new Label();
            errorLabel.SetBinding(Label.TextProperty, "TimeValue.Errors",
                converter: (IValueConverter)FindResource("FirstValidationErrorConverter"));
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, "TimeValue.Errors",
                converter: (IValueConverter)FindResource("ValidationErrorVisibilityConverter"));
            errorLabel.Style = (Style)FindResource("error");
            answerLayout.Children.Add(errorLabel);

            var footer = new ChecklistAnswerFooter();
            footer.SetBinding(BindableObject.BindingContextProperty, ".");
            answerLayout.Children.Add(footer);

            return answerLayout;
        }

        /// <summary>
        /// Builds the date answer, mirroring the time answer with an ExtendedDatePicker bound to
        /// DateValue and DisplayDateFormat, and a width of 150.
        /// </summary>
        private object LoadDateTemplate()
        {
            var container = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 5
            };
            // Each container built here gets a NameScope of its own. No name is registered in it
            // by this method.
            NameScope.SetNameScope(container, new NameScope());
            container.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

            var header = new ChecklistAnswerHeader();
            header.SetBinding(BindableObject.BindingContextProperty, ".");
            container.Children.Add(header);

            var dateRow = new StackLayout { Orientation = StackOrientation.Horizontal };

            var datePicker = new ExtendedDatePicker { WidthRequest = 150 };
            datePicker.SetValue(ExtendedDatePicker.PlaceholderProperty, "");
            // NullableDate carries DateValue.Value, and the empty placeholder is set first, the
            // same way the time answer does it.
            datePicker.SetBinding(ExtendedDatePicker.NullableDateProperty, "DateValue.Value");
            datePicker.SetBinding(DatePicker.FormatProperty, "DisplayDateFormat");
            datePicker.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");

            var disabledState = new VisualState { Name = "Disabled" };
            disabledState.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = FindResource("colorSecondary")
            });
            var stateGroup = new VisualStateGroup();
            stateGroup.States.Add(new VisualState { Name = "Normal" });
            stateGroup.States.Add(disabledState);
            VisualStateManager.GetVisualStateGroups(datePicker).Add(stateGroup);
            dateRow.Children.Add(datePicker);

            var clearImage = new Image
            {
                Source = "Delete.png",
                WidthRequest = 36,
                HeightRequest = 36
            };
            clearImage.SetBinding(VisualElement.IsVisibleProperty, "CanEdit");
            var clearTap = new TapGestureRecognizer();
            clearTap.SetBinding(TapGestureRecognizer.CommandProperty, "ClearAnswerValueCommand");
            clearImage.GestureRecognizers.Add(clearTap);
            dateRow.Children.Add(clearImage);
            container.Children.Add(dateRow);

            var errorLabel = new Label();
            errorLabel.SetBinding(Label.TextProperty, new Binding("DateValue.Errors",
                converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DateValue.Errors",
                converter: (IValueConverter)FindResource("ValidationErrorVisibilityConverter")));
            errorLabel.Style = (Style)FindResource("error");
            container.Children.Add(errorLabel);

            var footer = new ChecklistAnswerFooter();
            footer.SetBinding(BindableObject.BindingContextProperty, ".");
            container.Children.Add(footer);

            return container;
        }

        /// <summary>
        /// Builds the view of a boolean (check box) answer.
        /// </summary>
        /// <returns>The answer view.</returns>
        View CreateBooleanAnswerView()
        {
            // Here the visibility, header and enabled bindings use the IsVisibleProperty,
            // BindingContextProperty and IsEnabledProperty members inherited by the page class.
            // These are the same bindable properties the other builders reach through
            // VisualElement and BindableObject.
            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5d
            };
            layout.SetBinding(IsVisibleProperty, "IsVisible");

            var header = new DorraNor.Controls.ChecklistAnswerHeader();
            header.SetBinding(BindingContextProperty, ".");
            layout.Children.Add(header);

            var checkBox = new Xamarin.Forms.CheckBox
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // IsChecked follows BooleanValue.Value, and the error label below reads
            // BooleanValue.Errors.
            checkBox.SetBinding(Xamarin.Forms.CheckBox.IsCheckedProperty, "BooleanValue.Value");
            checkBox.SetBinding(IsEnabledProperty, "CanEdit");

            var disabledState = new VisualState { Name = "Disabled" };
            // Unlike the other inputs, the Disabled state here recolours the check box itself
            // through CheckBox.ColorProperty, not its background.
            disabledState.Setters.Add(new Setter
            {
                Property = Xamarin.Forms.CheckBox.ColorProperty,
                Value = FindResource("colorSecondary")
            });

            var stateGroup = new VisualStateGroup();
            stateGroup.States.Add(new VisualState { Name = "Normal" });
            stateGroup.States.Add(disabledState);
            VisualStateManager.GetVisualStateGroups(checkBox).Add(stateGroup);
            layout.Children.Add(checkBox);

            var errorLabel = new Xamarin.Forms.Label();
            errorLabel.SetBinding(
                Xamarin.Forms.Label.TextProperty,
                new Binding("BooleanValue.Errors", converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
            errorLabel.SetBinding(
                IsVisibleProperty,
                new Binding("BooleanValue.Errors", converter: (IValueConverter)FindResource("ValidationErrorVisibilityConverter")));
            errorLabel.Style = (Style)FindResource("error");
            layout.Children.Add(errorLabel);

            var footer = new DorraNor.Controls.ChecklistAnswerFooter();
            footer.SetBinding(BindingContextProperty, ".");
            layout.Children.Add(footer);

            return layout;
        }

        /// <summary>
        /// Builds the multiple-choice tick box answer. A BindableLayout stacks one checkbox row per
        /// item of AnswerChoices.Value, and the error label reads AnswerChoices.Errors.
        /// </summary>
        private object LoadTickBoxesTemplate()
        {
            var answerLayout = new StackLayout();
            var nameScope = new NameScope();
            // The choices layout is registered as "slChoices" in a name scope set on this answer's
            // own layout. A lookup of that name inside one answer's tree therefore finds that
            // answer's choice list.
            NameScope.SetNameScope(answerLayout, nameScope);
            var choicesLayout = new StackLayout();
            ((INameScope)nameScope).RegisterName("slChoices", choicesLayout);
            // StyleId is filled with the same name only when nothing has set it yet, so an
            // existing StyleId is kept.
            if (choicesLayout.StyleId == null)
                choicesLayout.StyleId = "slChoices";

            answerLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));
            answerLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            answerLayout.VerticalOptions = LayoutOptions.StartAndExpand;
            answerLayout.Orientation = StackOrientation.Vertical;
            answerLayout.Spacing = 5.0;

            var answerHeader = new Controls.ChecklistAnswerHeader();
            answerHeader.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
            answerLayout.Children.Add(answerHeader);

            // BindableLayout rebuilds the children from the template whenever ItemsSource changes.
            // Each child gets one choice item as its binding context, not the answer.
            choicesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("AnswerChoices.Value"));
            choicesLayout.Orientation = StackOrientation.Vertical;
            choicesLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            choicesLayout.VerticalOptions = LayoutOptions.StartAndExpand;

            // The rows read CanEdit through choicesLayout, whose binding context is the answer.
            DataTemplate choiceTemplate = CreateChoiceTemplate(choicesLayout);
            BindableLayout.SetItemTemplate(choicesLayout, choiceTemplate);
            answerLayout.Children.Add(choicesLayout);

            var errorLabel = new Label();
            errorLabel.SetBinding(
                Label.TextProperty,
                new Binding("AnswerChoices.Errors", converter: FindResource("FirstValidationErrorConverter") as IValueConverter));
            errorLabel.SetBinding(
                VisualElement.IsVisibleProperty,
                new Binding("AnswerChoices.Errors", converter: FindResource("ValidationErrorVisibilityConverter") as IValueConverter));
            // These lookups use "as", so a resource of the wrong type gives a null converter or
            // style instead of an exception. The other builders use a cast, which throws in that
            // case.
            errorLabel.Style = FindResource("error") as Style;
            answerLayout.Children.Add(errorLabel);

            var answerFooter = new Controls.ChecklistAnswerFooter();
            answerFooter.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
            answerLayout.Children.Add(answerFooter);
            return answerLayout;
        }

        /// <summary>
        /// Returns the row template for one tick box choice: a two-column grid whose Auto-sized
        /// columns hold a checkbox bound to Selected and a label bound to Text.
        /// </summary>
        private DataTemplate CreateChoiceTemplate(StackLayout slChoices)
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                var cbox = new CheckBox
                {
                    VerticalOptions = LayoutOptions.Center
                };
                cbox.SetBinding(CheckBox.IsCheckedProperty, new Binding("Selected"));
                // The source is the slChoices layout passed in, and the path goes through its
                // BindingContext, so every row follows the CanEdit of the answer that owns the
                // list.
                cbox.SetBinding(CheckBox.IsEnabledProperty, new Binding("BindingContext.CanEdit", source: slChoices));
                // The secondary colour applies while CanEdit is false, and the empty "Normal"
                // state removes it again; the lookup throws at template creation if
                // "colorSecondary" is missing.
                VisualStateManager.GetVisualStateGroups(cbox).Add(
               new VisualStateGroup
               {
                   States =
                   {
                       new VisualState { Name = "Normal" },
                       new VisualState
                       {
                           Name = "Disabled",
                           Setters =
                           {
                               new Setter
                               {
                                   // This reads Application.Current.Resources directly rather than
                                   // through FindResource, so a colorSecondary defined only in the
                                   // page's resources is not seen here. The result is also cast to
                                   // Color.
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

        /// <summary>
        /// Builds the single-choice answer, with one RadioButton per item of AnswerChoices.Value
        /// instead of tick boxes. The validation label again reads AnswerChoices.Errors.
        /// </summary>
        private View LoadOptionButtonsTemplate()
        {
            var container = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5d
            };
            container.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

            var header = new ChecklistAnswerHeader();
            header.SetBinding(BindableObject.BindingContextProperty, ".");
            container.Children.Add(header);

            var slOptions = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            slOptions.SetBinding(BindableLayout.ItemsSourceProperty, "AnswerChoices.Value");
            // The option template gets slOptions so each button can reach the answer's CanEdit.
            // The template is set once, and the layout applies it to each item.
            BindableLayout.SetItemTemplate(slOptions, CreateOptionTemplate(slOptions));
            container.Children.Add(slOptions);

            var errorLabel = new Label();
            errorLabel.SetBinding(Label.TextProperty, new Binding("AnswerChoices.Errors",
                converter: (IValueConverter)FindResource("FirstValidationErrorConverter")));
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("AnswerChoices.Errors",
                converter: (IValueConverter)FindResource("ValidationErrorVisibilityConverter")));
            errorLabel.Style = (Style)FindResource("error");
            container.Children.Add(errorLabel);

            var footer = new ChecklistAnswerFooter();
            footer.SetBinding(BindableObject.BindingContextProperty, ".");
            container.Children.Add(footer);

            return container;
        }

        /// <summary>
        /// Returns the template for one option: a RadioButton whose content is the choice's Text
        /// and whose checked state is two-way bound to the choice's Selected.
        /// </summary>
        private DataTemplate CreateOptionTemplate(StackLayout slOptions)
        {
            return new DataTemplate(() =>
            {
                var optionButton = new RadioButton
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                };
                // TwoWay writes the user's pick back into each choice's Selected. When one button
                // is checked, the others in the same group uncheck, and their Selected values
                // follow.
                optionButton.SetBinding(RadioButton.IsCheckedProperty, new Binding("Selected", BindingMode.TwoWay));
                optionButton.SetBinding(RadioButton.ContentProperty, new Binding("Text"));
                // SetDynamicResource keeps the text colour tied to the "textcolor" key, so
                // replacing that resource later recolours existing buttons.
                optionButton.SetDynamicResource(RadioButton.TextColorProperty, "textcolor");
                // The row's own context is the choice item, so CanEdit is read from the answer
                // through slOptions' BindingContext.
                optionButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.CanEdit", source: slOptions));
                return optionButton;
            });
        }

        /// <summary>
        /// Builds the signature answer: a signatory name entry, a drawing pad and a
        /// stored-signature image, the error label for Signature.Errors, and a row with the edit
        /// image and the footer. IsSignatureEnabled decides whether the pad or the stored image is
        /// shown.
        /// </summary>
        private object LoadSignatureTemplate()
        {
            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5d
            };
            layout.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

            var header = new ChecklistAnswerHeader();
            header.SetBinding(BindableObject.BindingContextProperty, ".");
            layout.Children.Add(header);

            var signatoryEntry = new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Signatory Name"
            };
            // SignatoryName is bound directly, not through a .Value path, so no Errors path of its
            // own is shown for it.
            signatoryEntry.SetBinding(Entry.TextProperty, "SignatoryName");
            signatoryEntry.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
            var disabledState = new VisualState { Name = "Disabled" };
            disabledState.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = FindResource("colorSecondary")
            });
            var stateGroup = new VisualStateGroup();
            stateGroup.States.Add(new VisualState { Name = "Normal" });
            stateGroup.States.Add(disabledState);
            VisualStateManager.GetVisualStateGroups(signatoryEntry).Add(stateGroup);
            layout.Children.Add(signatoryEntry);

            var signaturePad = new SignaturePadView
            {
                SignatureLineColor = Color.Black,
                BackgroundColor = Color.White,
                StrokeColor = Color.Black,
                StrokeWidth = 3f,
                PromptText = "",
                CaptionText = "",
                ClearText = "Clear",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = 150d
            };
            // The pad is shown and accepts input only while IsSignatureEnabled is true.
            signaturePad.SetBinding(VisualElement.IsVisibleProperty, "IsSignatureEnabled");
            signaturePad.SetBinding(VisualElement.IsEnabledProperty, "IsSignatureEnabled");
            // Both StrokeCompleted and Cleared are routed to the same SignatureChangedCommand, so
            // drawing a stroke and clearing the pad both report a change through one command.
            var strokeCompletedBehavior = new EventToCommandBehavior();
            strokeCompletedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "StrokeCompleted");
            strokeCompletedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SignatureChangedCommand");
            signaturePad.Behaviors.Add(strokeCompletedBehavior);
            var clearedBehavior = new EventToCommandBehavior();
            clearedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Cleared");
            clearedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SignatureChangedCommand");
            signaturePad.Behaviors.Add(clearedBehavior);
            signaturePad.Behaviors.Add(new BindSignaturePadBehavior());
            layout.Children.Add(signaturePad);

            var signatureImage = new Image
            {
                HeightRequest = 150d,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // The stored signature bytes in Signature.Value become the image source through
            // ByteArrayToImageConverter.
            signatureImage.SetBinding(Image.SourceProperty, "Signature.Value",
                converter: FindResource("ByteArrayToImageConverter") as IValueConverter);
            // Visibility reads IsSignatureEnabled through NegateBooleanConverter, against the same
            // flag the pad uses, so the pad and the image switch together.
            signatureImage.SetBinding(VisualElement.IsVisibleProperty, "IsSignatureEnabled",
                converter: FindResource("NegateBooleanConverter") as IValueConverter);
            layout.Children.Add(signatureImage);

            var errorLabel = new Label();
            errorLabel.SetBinding(Label.TextProperty, "Signature.Errors",
                converter: FindResource("FirstValidationErrorConverter") as IValueConverter);
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, "Signature.Errors",
                converter: FindResource("ValidationErrorVisibilityConverter") as IValueConverter);
            errorLabel.Style = FindResource("error") as Style;
            layout.Children.Add(errorLabel);

            var actionsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            // The edit image shows only while CanEdit is true, and tapping it runs
            // EditSignatureCommand. It starts with one glyph of the "MIF" font at size 45.
            var editImage = new Image { HorizontalOptions = LayoutOptions.StartAndExpand };
            editImage.SetBinding(VisualElement.IsVisibleProperty, "CanEdit");
            editImage.Source = new FontImageSource
            {
                FontFamily = "MIF",
                Glyph = "\uDB80\uDFEB",
                Color = Color.Black,
                Size = 45d
            };
            var editTap = new TapGestureRecognizer();
            editTap.SetBinding(TapGestureRecognizer.CommandProperty, "EditSignatureCommand");
            editImage.GestureRecognizers.Add(editTap);
            // While IsSignatureEnabled matches "True" the trigger swaps in a second glyph. When
            // the trigger stops matching, the source set above is restored.
            var signatureEnabledTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("IsSignatureEnabled"),
                Value = "True"
            };
            signatureEnabledTrigger.Setters.Add(new Setter
            {
                Property = Image.SourceProperty,
                Value = new FontImageSource
                {
                    FontFamily = "MIF",
                    Glyph = "\uDB80\uDD93",
                    Color = Color.Black,
                    Size = 45d
                }
            });
            editImage.Triggers.Add(signatureEnabledTrigger);
            actionsLayout.Children.Add(editImage);

            // The footer sits in the horizontal actions row beside the edit image, rather than
            // under the error label as in the other answer views.
            var footer = new ChecklistAnswerFooter { HorizontalOptions = LayoutOptions.StartAndExpand };
            footer.SetBinding(BindableObject.BindingContextProperty, ".");
            actionsLayout.Children.Add(footer);

            layout.Children.Add(actionsLayout);
            return layout;
        }

        /// <summary>
        /// Returns the template for a drawing answer. A tappable image shows the drawing at
        /// DrawingDisplayUrl, a tappable white box stands in for it, and the footer follows.
        /// </summary>
        private DataTemplate CreateDrawingAnswerTemplate()
        {
            return new DataTemplate(() =>
            {
                StackLayout layout = CreateAnswerLayout();
                NameScope nameScope = new NameScope();
                // The per-item name scope lets "imgDrawing" be registered once in every item built
                // from this template without the names of different items clashing.
                NameScope.SetNameScope(layout, nameScope);

                layout.Children.Add(CreateAnswerHeader());

                Image imgDrawing = new Image { StyleId = "imgDrawing" };
                ((INameScope)nameScope).RegisterName("imgDrawing", imgDrawing);
                // Visibility of the image goes through StringToBooleanConverter on
                // DrawingDisplayUrl, and the white box below uses IsNullConverter on the same
                // value. One binding value therefore decides which of the two is shown.
                imgDrawing.SetBinding(VisualElement.IsVisibleProperty, new Binding("DrawingDisplayUrl", converter: (IValueConverter)FindResource("StringToBooleanConverter")));
                imgDrawing.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
                // CachingEnabled with a CacheValidity of one day lets a drawing already downloaded
                // from the same URI be reused from the cache for up to a day.
                UriImageSource drawingSource = new UriImageSource
                {
                    CachingEnabled = true,
                    CacheValidity = TimeSpan.FromDays(1)
                };
                drawingSource.SetBinding(UriImageSource.UriProperty, "DrawingDisplayUrl");
                imgDrawing.Source = drawingSource;
                // Each view gets its own recognizer from CreateDrawingTapGesture, so both the
                // image and the white box reach the same Tapped handler.
                imgDrawing.GestureRecognizers.Add(CreateDrawingTapGesture());
                layout.Children.Add(imgDrawing);

                BoxView emptyDrawing = new BoxView
                {
                    HeightRequest = 100d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.White
                };
                emptyDrawing.SetBinding(VisualElement.IsVisibleProperty, new Binding("DrawingDisplayUrl", converter: (IValueConverter)FindResource("IsNullConverter")));
                // IsEnabled follows CanEdit on both views, so while editing is off they stay
                // disabled.
                emptyDrawing.SetBinding(VisualElement.IsEnabledProperty, "CanEdit");
                emptyDrawing.GestureRecognizers.Add(CreateDrawingTapGesture());
                layout.Children.Add(emptyDrawing);

                ChecklistAnswerFooter footer = new ChecklistAnswerFooter();
                footer.SetBinding(BindableObject.BindingContextProperty, ".");
                layout.Children.Add(footer);

                return layout;
            });
        }

        /// <summary>
        /// Returns the template for a unique ID answer. It shows TextValue.Value in a read-only
        /// label styled "dd" and has no input, error label or footer.
        /// </summary>
        private DataTemplate CreateUniqueIdTemplate()
        {
            return new DataTemplate(() =>
            {
                StackLayout layout = CreateAnswerLayout();
                NameScope.SetNameScope(layout, new NameScope());

                layout.Children.Add(CreateAnswerHeader());

                Label textValue = new Label { HorizontalOptions = LayoutOptions.FillAndExpand };
                textValue.SetBinding(Label.TextProperty, "TextValue.Value");
                textValue.Style = (Style)FindResource("dd");
                layout.Children.Add(textValue);

                return layout;
            });
        }

        /// <summary>
        /// Shared by the drawing and unique ID templates. It builds the same vertical,
        /// visibility-bound layout the other builders create inline.
        /// </summary>
        private StackLayout CreateAnswerLayout()
        {
            StackLayout layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5d
            };
            layout.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
            return layout;
        }

        /// <summary>
        /// Creates a header bound to the whole answer, the same as the inline headers elsewhere.
        /// </summary>
        private ChecklistAnswerHeader CreateAnswerHeader()
        {
            ChecklistAnswerHeader header = new ChecklistAnswerHeader();
            header.SetBinding(BindableObject.BindingContextProperty, ".");
            return header;
        }

        /// <summary>
        /// Called once for each tappable view, so every view gets a separate recognizer.
        /// </summary>
        private TapGestureRecognizer CreateDrawingTapGesture()
        {
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += imgDrawingImage_Tapped;
            // Binding CommandParameter to "." puts the tapped item's answer on the recognizer.
            // That is the sender the Tapped handler receives.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            return tapGesture;
        }

        /// <summary>
        /// Returns the template for a document answer. It shows the document's file name next to
        /// two icon buttons bound to the answer's load and open commands.
        /// </summary>
        private DataTemplate CreateChecklistQuestionDocumentTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 5d
                };
                container.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

                var answerHeader = new ChecklistAnswerHeader();
                answerHeader.SetBinding(BindableObject.BindingContextProperty, ".");
                container.Children.Add(answerHeader);

                // The grid has one Auto row, a Star column for the file name and a fixed 130-unit
                // column for the buttons. The file name takes whatever width the buttons leave.
                var documentGrid = new Grid
                {
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(130d) }
                    },
                    Margin = new Thickness(0d, 2d, 0d, 2d)
                };
                // The file-name row shows only when the converter maps DocumentFileName to true,
                // so a question without a document gets no load or open buttons.
                documentGrid.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("DocumentFileName", converter: FindResource("StringToBooleanConverter") as IValueConverter));

                var fileNameLabel = new Label
                {
                    Style = FindResource("dt") as Style,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(fileNameLabel, 0);
                Grid.SetColumn(fileNameLabel, 0);
                fileNameLabel.SetBinding(Label.TextProperty, "DocumentFileName");
                documentGrid.Children.Add(fileNameLabel);

                var buttons = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End
                };
                Grid.SetRow(buttons, 0);
                Grid.SetColumn(buttons, 1);

                var loadButton = new Button
                {
                    FontFamily = "MIF",
                    Text = "\uDB83\uDDCB",
                    Style = FindResource("btn-icon-default") as Style
                };
                // Both buttons bind their commands on the answer. Because they sit inside
                // documentGrid, they are hidden whenever the grid is.
                loadButton.SetBinding(Button.CommandProperty, "LoadChecklistQuestionDocumentCommand");
                buttons.Children.Add(loadButton);

                var openButton = new Button
                {
                    FontFamily = "MIF",
                    Text = "\uDB80\uDFCB",
                    Style = FindResource("btn-icon-default") as Style
                };
                openButton.SetBinding(Button.CommandProperty, "OpenChecklistQuestionDocumentCommand");
                buttons.Children.Add(openButton);

                documentGrid.Children.Add(buttons);
                container.Children.Add(documentGrid);

                return container;
            });
        }

        /// <summary>
        /// Returns the fallback template for a question type with no builder of its own: the header
        /// and a fixed message telling the user to update the app.
        /// </summary>
        private DataTemplate CreateUnsupportedQuestionTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 5d
                };
                layout.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

                var header = new ChecklistAnswerHeader();
                header.SetBinding(BindableObject.BindingContextProperty, ".");
                layout.Children.Add(header);

                var message = new Label
                {
                    Text = "You have an old version of the app that does not support this question type. Please update your app before continuing."
                };
                // The style lookup never throws. It tries the page's resources and then, if
                // Application.Current exists, the application's. If neither has a usable "error"
                // Style, message.Style is set to null.
                object errorStyle = null;
                if ((this.Resources == null || !this.Resources.TryGetValue("error", out errorStyle))
                    && Application.Current != null)
                {
                    Application.Current.Resources.TryGetValue("error", out errorStyle);
                }
                message.Style = errorStyle as Style;
                layout.Children.Add(message);

                return layout;
            });
        }

        /// <summary>
        /// Returns the template for a section header: a title label centred and in bold, with a
        /// 2-unit line below it that shows while Selected is true. Tapping the header passes the
        /// section to SectionSelectedCommand.
        /// </summary>
        private DataTemplate CreateSectionHeaderTemplate()
        {
            //setup header template
            return new DataTemplate(() =>
            {
                var header = new StackLayout() { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                header.SetBinding(StackLayout.IsVisibleProperty, new Binding("IsVisible"));
                var tapGestureRecognizer = new TapGestureRecognizer();
                // The command is read from the BindingContext of the "sectionHeader" element found
                // on this page. That lookup runs each time the template builds a header, and
                // CommandParameter is the section itself.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SectionSelectedCommand", source:
                        this.FindByName<object>("sectionHeader")));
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
                // While IsValid matches the text of false, "False", the title turns to the
                // errorcolor resource.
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

                lineView.SetBinding(BoxView.IsVisibleProperty, new Binding("Selected"));
                header.Children.Add(lineView);
                return header;
            });
        }

		/// <summary>
		/// Looks up a resource by key for the builders above. The page's own Resources win over the
		/// application's for the same key.
		/// </summary>
		object FindResource (string key)
		{
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return value;
			// When the page has no match, the application dictionary's indexer is used. A key
			// missing there too throws instead of returning null.
			return Application.Current.Resources [key];
		}

        #endregion
    }
}
