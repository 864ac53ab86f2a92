/*
 * Shows an employee's work-time history: the constructor sets a view model as the binding context,
 * limits the shift date picker to past days, and gives the collection view an item template built
 * in code. Each item is a grid of labels bound to one work-time entry. Their styles and converters
 * are looked up by key, first in the page's resources and then in the application's. The lookups
 * run each time an item view is built, so they see whatever resources the page holds at that
 * moment.
 */
using System;
using DorraNor.Services;
using DorraNor.ViewModels.Employee;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.Pages.Employee
{
    public partial class EmployeeWorkTime : ContentPage
    {
        public EmployeeWorkTime()
        {
            InitializeComponent();
            BindingContext = new EmployeeWorkTimeViewModel();
            // Today is the latest date that can't be picked. For example, at 15:00 on the 10th,
            // the latest selectable date is the 9th at midnight, so today and future days are
            // excluded.
            dpShiftDate.MaximumDate = DateTime.Now.AddDays(-1).Date;
            // The template takes LoadDataTemplate as its factory, so a new grid is built for every
            // item. The page is the only parent searched before the application resources.
            cvWorkTimes.ItemTemplate = new DataTemplate(new WorkTimeItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The shell title is set again on every appearance, not once in the constructor.
            NavigationService.SetShellTitle(this, "Work Time History");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private sealed class WorkTimeItemTemplate
        {
            /// <summary>
            /// The elements whose resources come first in FindResource, nearest first.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Builds one item view. Row 0 holds the star-sized details stack and row 1 holds a
            /// 2-unit separator line. Every binding path is resolved against the item the
            /// collection view assigns as binding context.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });

                var details = new StackLayout { Spacing = 1 };
                Grid.SetRow(details, 0);

                details.Children.Add(Header("Shift Date - Type", false));

                var shiftDateText = new FormattedString();
                var shiftDateSpan = new Span();
                // The date and type share one label as two spans, so a Night shift shows as the
                // converted date followed by " - Night".
                shiftDateSpan.SetBinding(Span.TextProperty, new Binding("ShiftDate", converter: Converter("DisplayDateTextConverter")));
                shiftDateText.Spans.Add(shiftDateSpan);
                var shiftTypeSpan = new Span();
                shiftTypeSpan.SetBinding(Span.TextProperty, new Binding("ShiftType", stringFormat: " - {0}"));
                shiftDateText.Spans.Add(shiftTypeSpan);
                var shiftDateLabel = new Label { Style = GetStyle("dd"), FormattedText = shiftDateText };
                details.Children.Add(shiftDateLabel);

                details.Children.Add(Header("Depot"));
                details.Children.Add(Detail("Depot"));

                details.Children.Add(Header("Client"));
                details.Children.Add(Detail("Client"));

                details.Children.Add(Header("Location"));
                details.Children.Add(Detail("Location"));

                details.Children.Add(Header("WorkType"));
                details.Children.Add(Detail("WorkType"));

                details.Children.Add(Header("Start"));
                details.Children.Add(Detail("StartDateTime", Converter("DisplayDateTimeTextConverter")));

                details.Children.Add(Header("Finish"));
                details.Children.Add(Detail("FinishDateTime", Converter("DisplayDateTimeTextConverter")));

                details.Children.Add(Header("Break"));

                var breakLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 5 };

                var breakStartLabel = Detail("BreakStartDateTime", Converter("DisplayDateTimeTextConverter"));
                // When BreakStartDateTime is null, the start time and the " - " separator are both
                // hidden, leaving only "<BreakMinutes> Minutes".
                breakStartLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BreakStartDateTime", converter: Converter("IsNotNullConverter")));
                breakLayout.Children.Add(breakStartLabel);

                var breakSeparatorLabel = new Label { Text = " - ", Style = GetStyle("dd") };
                breakSeparatorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BreakStartDateTime", converter: Converter("IsNotNullConverter")));
                breakLayout.Children.Add(breakSeparatorLabel);

                breakLayout.Children.Add(Detail("BreakMinutes"));
                breakLayout.Children.Add(new Label { Text = "Minutes", Style = GetStyle("dd") });

                details.Children.Add(breakLayout);

                var workedHoursHeader = Header("Worked Hours");
                // The worked-hours header and label appear only when ValidWorkTimes is true. The
                // error label further down binds to the negated flag instead.
                workedHoursHeader.SetBinding(VisualElement.IsVisibleProperty, new Binding("ValidWorkTimes"));
                details.Children.Add(workedHoursHeader);

                var workedHoursText = new FormattedString();
                var hoursSpan = new Span();
                // Hours and minutes are separate spans, so 7 and 30 render as "7 Hours 30
                // Minutes".
                hoursSpan.SetBinding(Span.TextProperty, new Binding("WorkHours", stringFormat: "{0} Hours"));
                workedHoursText.Spans.Add(hoursSpan);
                var minutesSpan = new Span();
                minutesSpan.SetBinding(Span.TextProperty, new Binding("WorkMinutes", stringFormat: " {0} Minutes"));
                workedHoursText.Spans.Add(minutesSpan);
                var workedHoursLabel = new Label { Style = GetStyle("dd"), FormattedText = workedHoursText };
                workedHoursLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ValidWorkTimes"));
                details.Children.Add(workedHoursLabel);

                // The 10-unit top padding matches the spacing Header gives every header after the
                // first.
                var errorLabel = new Label { Style = GetStyle("error"), Padding = new Thickness(0, 10, 0, 0) };
                errorLabel.SetBinding(Label.TextProperty, new Binding("WorkTimeError"));
                errorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ValidWorkTimes", converter: Converter("NegateBooleanConverter")));
                details.Children.Add(errorLabel);

                grid.Children.Add(details);

                var separator = new BoxView { Style = GetStyle("separator") };
                Grid.SetRow(separator, 1);
                grid.Children.Add(separator);

                return grid;
            }

            /// <summary>
            /// Creates a heading in the "dt" style. Only the first heading is created with spaced
            /// false, so the list starts without top padding.
            /// </summary>
            Label Header(string text, bool spaced = true)
            {
                var label = new Label { Text = text, Style = GetStyle("dt") };
                if (spaced)
                    label.Padding = new Thickness(0, 10, 0, 0);
                return label;
            }

            /// <summary>
            /// With a null converter, the label shows the bound value directly.
            /// </summary>
            Label Detail(string path, IValueConverter converter = null)
            {
                var label = new Label { Style = GetStyle("dd") };
                label.SetBinding(Label.TextProperty, new Binding(path, converter: converter));
                return label;
            }

            Style GetStyle(string key)
            {
                // Because of the as-cast, a missing key or an entry that isn't a Style gives null,
                // and the label then keeps its default look.
                return FindResource(key) as Style;
            }

            IValueConverter Converter(string key)
            {
                // A missing key or an entry of another type gives null, so the binding runs with
                // no converter.
                return FindResource(key) as IValueConverter;
            }

            /// <summary>
            /// Returns the first match. Entries that aren't VisualElements, or that have no
            /// resources, are skipped. After the parents, Application.Current's resources are
            /// checked, and null is returned when neither holds the key.
            /// </summary>
            object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                return null;
            }
        }
    }
}
