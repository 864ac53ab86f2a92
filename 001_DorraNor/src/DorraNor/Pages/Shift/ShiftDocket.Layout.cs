/*
 * Builds the shift docket page entirely in code: a body grid with a title, a six-button tab bar,
 * one shared content cell, a footer and an error row, with a busy overlay laid over it. Every
 * panel in the content cell is bound to its own Show… flag on the binding context, so switching
 * tabs only toggles visibility. The flags, commands and collections all come from that binding
 * context. The helper methods resolve styles and resources from the page first and the application
 * second. They also build the repeated pieces: tab buttons, value labels, employee rows and
 * nullable date and time pickers.
 */
using System;
using DorraNor.Bindings;
using DorraNor.Controls;
using DorraNor.Converter;
using DorraNor.MarkupExtensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Shift
{
    public partial class ShiftDocket : ContentPage
    {
        private ScrollView EmployeeList;
        private ListView AfterCaresList;
        private Button btnShiftList;

        /// <summary>
        /// Builds the page's layout in code, under the resources of its XAML (the arrow-board row).
        /// </summary>
        private void LoadLayout()
        {
            // These converters are registered before any binding below looks them up through
            // Resources. ResourceDictionary.Add throws on an existing key, so running LoadLayout a
            // second time on the same page would fail here.
            Resources.Add("negateBoolean", new NegateBooleanConverter());
            Resources.Add("stringToBoolean", new StringToBooleanConverter());
            Title = "Shift Docket";

            // The rows are, from the top: the title (Auto), the tab bar (65), the shared content
            // cell (Star), the footer buttons (60) and the error message (Auto).
            var bodyGrid = new Grid
            {
                Style = GetStyle("grid-body-content"),
                RowSpacing = 1,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 65 },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = 60 },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            bodyGrid.Children.Add(new Label
            {
                Text = "Docket Edit",
                Style = GetStyle("page-title"),
                VerticalOptions = LayoutOptions.StartAndExpand
            }, 0, 0);

            // Tab bar
            var tabGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 5, 0, 10)
            };
            // There is one equal-width column for each of the six tab buttons added below, so
            // adding a tab needs another column here as well.
            for (int i = 0; i < 6; i++)
                tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // The first argument is the tab name sent as the command parameter, and the last names
            // the flag that highlights the button. The icon strings are drawn with the icon font
            // that CreateTabButton sets.
            tabGrid.Children.Add(CreateTabButton("Details", "\uDB80\uDE79", "ShowShiftDocketDetails"), 0, 0);
            tabGrid.Children.Add(CreateTabButton("Employees", "\uDB80\uDC0E", "ShowEmployees"), 1, 0);
            tabGrid.Children.Add(CreateTabButton("Vehicles", "\uDB85\uDCED", "ShowVehicles"), 2, 0);
            tabGrid.Children.Add(CreateTabButton("ArrowBoards", "\uDB81\uDE0D", "ShowArrowBoards"), 3, 0);
            tabGrid.Children.Add(CreateTabButton("AfterCares", "\uDB82\uDE24", "ShowAfterCares"), 4, 0);
            tabGrid.Children.Add(CreateTabButton("SignOff", "\uDB80\uDFEB", "ShowSignOff"), 5, 0);
            bodyGrid.Children.Add(tabGrid, 0, 1);

            // Details
            var details = new StackLayout { Style = GetStyle("sl-listitem") };
            details.Children.Add(new Label { Text = "Shift Date - Shift Type", Style = GetStyle("dt") });
            // CreateValueLabel gives a read-only "dd" label whose text is bound to the named
            // property.
            details.Children.Add(CreateValueLabel("ShiftDateType"));
            details.Children.Add(new Label { Text = "Client / Location", Style = GetStyle("dt"), Margin = new Thickness(0, 10, 0, 0) });
            details.Children.Add(CreateValueLabel("ClientLocation"));
            details.Children.Add(new Label { Text = "Site Foreman", Style = GetStyle("dt"), Margin = new Thickness(0, 10, 0, 0) });
            details.Children.Add(CreateValueLabel("SiteForeman"));

            var docketNumberLabel = new Label { Text = "Docket Number", Style = GetStyle("dt"), Margin = new Thickness(0, 10, 0, 0) };
            // The caption and the entry below share the ShowAppDocketNumberEntry flag, so they
            // appear and disappear together.
            docketNumberLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowAppDocketNumberEntry");
            details.Children.Add(docketNumberLabel);

            var docketNumber = new CustomEntry();
            docketNumber.SetBinding(Entry.TextProperty, "DocketNumber");
            docketNumber.SetBinding(VisualElement.IsVisibleProperty, "ShowAppDocketNumberEntry");
            details.Children.Add(docketNumber);

            details.Children.Add(new Label { Text = "Purchase Order Number", Style = GetStyle("dt"), Margin = new Thickness(0, 10, 0, 0) });
            details.Children.Add(CreateValueLabel("PurchaseOrderNumber"));
            details.Children.Add(new Label { Text = "Comment", Style = GetStyle("dt"), Margin = new Thickness(0, 10, 0, 0) });

            var comment = new Editor { HeightRequest = 100, BackgroundColor = Color.White };
            comment.SetBinding(Editor.TextProperty, "Comment");
            details.Children.Add(comment);

            var detailsScroll = new ScrollView { VerticalOptions = LayoutOptions.FillAndExpand, Content = details };
            detailsScroll.SetBinding(VisualElement.IsVisibleProperty, "ShowShiftDocketDetails");
            // The details, employees, vehicles, arrow boards, after cares and sign-off panels all
            // go into the same cell (0, 2). They share the space only because at most one of them
            // is expected to be visible. If two Show… flags were true at once, they would overlap.
            bodyGrid.Children.Add(detailsScroll, 0, 2);

            // Employees
            var employeeItems = new StackLayout { Orientation = StackOrientation.Vertical };
            // The ItemsSource is bound before the template is set. Rows are built from the
            // template only when the Employees collection has items, which happens after the page
            // gets a binding context.
            employeeItems.SetBinding(BindableLayout.ItemsSourceProperty, "Employees");
            // Each employee row is built by LoadEmployeeTemplate, which binds some controls back
            // to the page's context through the EmployeeList field.
            BindableLayout.SetItemTemplate(employeeItems, new DataTemplate(LoadEmployeeTemplate));

            // This is kept as a field rather than a local so that employee rows can use it as a
            // binding source to reach the page-level context.
            EmployeeList = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children =
                    {
                        new Label { Text = "Employees", Style = GetStyle("groupheader") },
                        employeeItems
                    }
                }
            };
            EmployeeList.SetBinding(VisualElement.IsVisibleProperty, "ShowEmployees");
            bodyGrid.Children.Add(EmployeeList, 0, 2);

            // Vehicles
            var vehicleList = new ListView
            {
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                Header = new Label { Text = "Vehicles", Style = GetStyle("groupheader") },
                ItemTemplate = new DataTemplate(new VehicleCellTemplate().LoadDataTemplate)
            };
            vehicleList.SetBinding(VisualElement.IsVisibleProperty, "ShowVehicles");
            vehicleList.SetBinding(ListView.ItemsSourceProperty, "Vehicles");
            bodyGrid.Children.Add(vehicleList, 0, 2);

            // Arrow boards
            var arrowBoardsLabel = new DisplayLabelMarkupExtension
            {
                LabelKey = "ArrowBoardVMSBoard",
                DefaultValue = "Arrow Boards / VMS Boards",
                Plural = true
            };
            // Unlike the vehicle list, this list and the after-care list use RecycleElement, so
            // their cells are reused as the user scrolls.
            var arrowBoardList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                Header = new Label
                {
                    Text = (string)((IMarkupExtension)arrowBoardsLabel).ProvideValue(null),
                    Style = GetStyle("groupheader")
                },
                ItemTemplate = (DataTemplate)Resources["ArrowBoardTemplate"]
            };
            arrowBoardList.SetBinding(VisualElement.IsVisibleProperty, "ShowArrowBoards");
            arrowBoardList.SetBinding(ListView.ItemsSourceProperty, "ArrowBoards");
            bodyGrid.Children.Add(arrowBoardList, 0, 2);

            // After cares
            var afterCaresGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = 60 }
                }
            };
            // Visibility is set on the wrapping grid, so the list and its add button show and hide
            // as one panel.
            afterCaresGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowAfterCares");

            AfterCaresList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                Header = new Label { Text = "After Care", Style = GetStyle("groupheader") },
                ItemTemplate = new DataTemplate(LoadAfterCareTemplate)
            };
            // The list shows VisibleAfterCares rather than a full collection, so which after cares
            // appear is decided by the context.
            AfterCaresList.SetBinding(ListView.ItemsSourceProperty, "VisibleAfterCares");
            afterCaresGrid.Children.Add(AfterCaresList, 0, 0);

            var addAfterCare = new Button
            {
                Text = "Add New After Care",
                Style = GetStyle("btn-default"),
                VerticalOptions = LayoutOptions.End
            };
            addAfterCare.SetBinding(Button.CommandProperty, "AddAfterCareCommand");
            afterCaresGrid.Children.Add(addAfterCare, 0, 1);
            bodyGrid.Children.Add(afterCaresGrid, 0, 2);

            // Sign off
            var approveDocket = new MultiLineButton
            {
                Text = "Click Here When Ready for the Site Supervisor to Approve the Docket",
                Style = GetStyle("btn-default"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 90,
                Padding = new Thickness(5, 0, 5, 0)
            };
            approveDocket.SetBinding(Button.CommandProperty, "ApproveDocketCommand");
            approveDocket.SetBinding(VisualElement.IsVisibleProperty, "ShowSignOff");
            bodyGrid.Children.Add(approveDocket, 0, 2);

            // Footer buttons
            var saveDocket = new Button
            {
                Text = "Save and Return to Shift List",
                Style = GetStyle("btn-default"),
                VerticalOptions = LayoutOptions.End,
                Margin = GetFooterMargin()
            };
            saveDocket.SetBinding(Button.CommandProperty, "SaveShiftDocketCommand");
            // The save button and the return button below share row 3 and the
            // DocketCreatedByChanged flag. Save uses the flag through the negateBoolean converter
            // and Return uses it directly, so they are meant to swap places.
            saveDocket.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("DocketCreatedByChanged", converter: (IValueConverter)Resources["negateBoolean"]));
            bodyGrid.Children.Add(saveDocket, 0, 3);

            btnShiftList = new Button
            {
                Text = "Return to Shift List",
                Style = GetStyle("btn-default"),
                VerticalOptions = LayoutOptions.End,
                Margin = GetFooterMargin()
            };
            // Unlike the other buttons, this one is handled through its Clicked event instead of a
            // bound command.
            btnShiftList.Clicked += btnShiftList_Clicked;
            btnShiftList.SetBinding(VisualElement.IsVisibleProperty, "DocketCreatedByChanged");
            bodyGrid.Children.Add(btnShiftList, 0, 3);

            // Error message
            var messageLabel = new Label { Style = GetStyle("error") };
            messageLabel.SetBinding(Label.TextProperty, "Message");
            var messageView = new ContentView { Content = messageLabel };
            // The message row is shown only when the stringToBoolean converter turns the Message
            // text into true.
            messageView.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Message", converter: (IValueConverter)Resources["stringToBoolean"]));
            bodyGrid.Children.Add(messageView, 0, 4);

            // Busy overlay
            var busy = new BusyBinding();
            busy.SetBinding(VisualElement.IsVisibleProperty, "Busy");
            // The overlay's context is bound explicitly to the page's own context, so its bindings
            // resolve against the same object as the body.
            busy.SetBinding(BindingContextProperty, new Binding("."));

            var pageGrid = new Grid { Style = GetStyle("page") };
            pageGrid.Children.Add(bodyGrid);
            // The overlay is added after the body into the same single cell, so it is drawn on top
            // of the body while Busy is true.
            pageGrid.Children.Add(busy);
            Content = pageGrid;
        }

        /// <summary>
        /// Builds one tab button. Every tab sends the shared ShowTabCommand with its tab name as
        /// the parameter. A DataTrigger on selectedPath paints the background with the theme's
        /// primary colour while the bound flag matches "True". For example, the Vehicles button
        /// sends "Vehicles" and is highlighted through ShowVehicles.
        /// </summary>
        private Button CreateTabButton(string tab, string icon, string selectedPath)
        {
            var button = new Button
            {
                CommandParameter = tab,
                FontFamily = "MIF",
                Text = icon,
                Style = GetStyle("btn-icon-default")
            };
            button.SetBinding(Button.CommandProperty, "ShowTabCommand");

            var selected = new DataTrigger(typeof(Button))
            {
                Binding = new Binding(selectedPath),
                Value = "True"
            };
            selected.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = FindResource(Constants.AppThemePrimaryColourKey)
            });
            button.Triggers.Add(selected);
            return button;
        }

        private Label CreateValueLabel(string path)
        {
            var label = new Label { Style = GetStyle("dd") };
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        private static Thickness GetFooterMargin()
        {
            // On iOS the footer buttons get 5 units above and 10 below. Every other platform gets
            // no margin.
            return Device.RuntimePlatform == Device.iOS ? new Thickness(0, 5, 0, 10) : new Thickness(0);
        }

        private Style GetStyle(string key)
        {
            // The cast throws if the key resolves to something other than a Style.
            return (Style)FindResource(key);
        }

        private object FindResource(string key)
        {
            // Page resources take precedence, so a key defined both here and in the application
            // resolves to the page's value. The null check covers a page without its own
            // dictionary.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            // The fallback uses the indexer rather than TryGetValue, so a key found in neither
            // dictionary throws instead of returning null.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// One employee's row: no-show, work type, start, finish and break, the copy of the times to
        /// the rows below, and the worked hours or what is wrong with the times.
        /// </summary>
        private View LoadEmployeeTemplate()
        {
            // The row's binding context is a single employee item. Plain paths below bind to the
            // employee, and paths with source: EmployeeList bind to the page's context.
            var row = new StackLayout { Style = GetStyle("sl-listitem") };
            var name = new Label { Style = GetStyle("dt") };
            name.SetBinding(Label.TextProperty, "EmployeeName");
            row.Children.Add(name);

            var noShow = new CheckBox();
            noShow.SetBinding(CheckBox.IsCheckedProperty, "NoShow");
            row.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { new Label { Text = "No Show", Style = GetStyle("dd") }, noShow } });

            row.Children.Add(new Label { Text = "Work Type", Style = GetStyle("dt") });
            var workType = new Picker { Title = "---Select---", ItemDisplayBinding = new Binding("Text"), Style = GetStyle("selectpicker") };
            // "BindingContext." plus a path on EmployeeList reaches the page-level context,
            // because the ScrollView inherits it. EmployeeList is read when each row is built, so
            // rows must be created after LoadLayout has assigned it.
            workType.SetBinding(Picker.ItemsSourceProperty, new Binding("BindingContext.WorkTypes", source: EmployeeList));
            workType.SetBinding(Picker.SelectedItemProperty, "SelectedWorkType");
            // Whether the work type can be edited is a page-wide setting, not a per-employee one,
            // so it is bound through EmployeeList too.
            workType.SetBinding(IsEnabledProperty, new Binding("BindingContext.AppAllowWorkTypeEdit", source: EmployeeList));
            row.Children.Add(workType);

            var startDate = CreateDatePicker("Start Date", "StartDate");
            // Only the start date can be locked this way; the finish date picker below has no such
            // binding. The page-level AppDocketStartDateLocked flag is negated so that a locked
            // start date disables the picker.
            startDate.SetBinding(IsEnabledProperty, new Binding("BindingContext.AppDocketStartDateLocked", source: EmployeeList, converter: (IValueConverter)Resources["negateBoolean"]));
            row.Children.Add(new Label { Text = "Start", Style = GetStyle("dt") });
            row.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { startDate, CreateTimePicker("Start Time", "StartTime") } });
            row.Children.Add(new Label { Text = "Finish", Style = GetStyle("dt") });
            row.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { CreateDatePicker("Finish Date", "FinishDate"), CreateTimePicker("Finish Time", "FinishTime") } });

            // The numeric keyboard only guides input. The text is bound straight to BreakMinutes,
            // and checking its value is left to the bound item.
            var breakMinutes = new CustomEntry { Placeholder = "Break Minutes", Keyboard = Keyboard.Numeric, WidthRequest = 80 };
            breakMinutes.SetBinding(Entry.TextProperty, "BreakMinutes");
            row.Children.Add(new Label { Text = "Break", Style = GetStyle("dt") });
            row.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { CreateTimePicker("Break Start", "BreakStartTime"), breakMinutes, new Label { Text = "Minutes", Style = GetStyle("dd") } } });

            var copyTimes = new Button { Text = "Copy Times to Employees Below", Style = GetStyle("btn-default-light") };
            copyTimes.SetBinding(Button.CommandProperty, "CopyWorkTimesCommand");
            // CanCopyTimes is read from each employee, so the copy button can be hidden on some
            // rows, for instance the last one where no employees are below.
            copyTimes.SetBinding(IsVisibleProperty, "CanCopyTimes");
            row.Children.Add(copyTimes);

            var workedHours = new StackLayout { Children = { new Label { Text = "Worked Hours", Style = GetStyle("dt") }, CreateValueLabel("Duration") } };
            // The worked hours show only while ValidWorkTimes is true. Otherwise the row's own
            // Message below explains what is wrong with the times.
            workedHours.SetBinding(IsVisibleProperty, "ValidWorkTimes");
            row.Children.Add(workedHours);
            var message = new Label { Style = GetStyle("error") };
            message.SetBinding(Label.TextProperty, "Message");
            // The row's message uses the same stringToBoolean visibility rule as the page-level
            // error row, but reads the employee's Message.
            message.SetBinding(IsVisibleProperty, new Binding("Message", converter: (IValueConverter)Resources["stringToBoolean"]));
            row.Children.Add(message);
            row.Children.Add(new BoxView { Style = GetStyle("separator") });
            return row;
        }

        /// <summary>
        /// The date is bound through NullableDate, so an empty date in the employee item leaves the
        /// picker blank. The display format also comes from the row's binding context, through
        /// DisplayDateFormat.
        /// </summary>
        private static ExtendedDatePicker CreateDatePicker(string name, string path)
        {
            // StyleId carries the descriptive name, such as "Start Date". The empty placeholder
            // means an unset picker shows nothing.
            var picker = new ExtendedDatePicker { Placeholder = "", StyleId = name, WidthRequest = 130 };
            picker.SetBinding(ExtendedDatePicker.NullableDateProperty, path);
            picker.SetBinding(DatePicker.FormatProperty, "DisplayDateFormat");
            return picker;
        }

        /// <summary>
        /// This mirrors CreateDatePicker for times. It binds NullableTime to the given path and the
        /// format to DisplayTimeFormat on the same binding context.
        /// </summary>
        private static ExtendedTimePicker CreateTimePicker(string name, string path)
        {
            // The narrower width request of 90 fits a time, which is shorter than the 130 given to
            // date pickers.
            var picker = new ExtendedTimePicker { Placeholder = "", StyleId = name, WidthRequest = 90 };
            picker.SetBinding(ExtendedTimePicker.NullableTimeProperty, path);
            picker.SetBinding(TimePicker.FormatProperty, "DisplayTimeFormat");
            return picker;
        }
    }
}
