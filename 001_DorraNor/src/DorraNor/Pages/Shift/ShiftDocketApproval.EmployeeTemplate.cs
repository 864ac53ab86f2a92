/*
 * Builds, in code, the list row for one employee on the shift docket approval page and returns it
 * as a ViewCell whose labels bind to the row's properties, such as EmployeeName, NoShow, the
 * start, finish and break times, Duration and Message. Every style and converter is fetched by key
 * through Resource, which checks the elements in parentValues first and only then the
 * application's resources. The row shows the name and then either a "No Show" label or a details
 * block, chosen by NoShow and its negation. Inside the details block, ValidWorkTimes switches
 * between the worked hours and an error message in the same way.
 */
using Xamarin.Forms;

namespace DorraNor.Pages.Shift
{
    public partial class ShiftDocketApproval : ContentPage
    {
        private sealed partial class EmployeeItemTemplate
        {
            /// <summary>
            /// The elements whose resources a row reads before the application's, nearest first.
            /// </summary>
            internal object[] parentValues = new object[0];

            /// <summary>
            /// Each call creates a new tree of views. None of the bindings sets a source, so they
            /// resolve against the BindingContext the ViewCell passes down.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var item = new StackLayout { Style = Resource<Style>("sl-listitem") };
                item.GestureRecognizers.Add(new TapGestureRecognizer());

                item.Children.Add(Value("EmployeeName"));

                // This label and the details block below are complementary: NoShow true shows only
                // this label, and false shows only the details, through NegateBooleanConverter.
                var noShow = new Label
                {
                    Text = "No Show",
                    Style = Resource<Style>("error"),
                    Padding = new Thickness(0, 10, 0, 0)
                };
                noShow.SetBinding(VisualElement.IsVisibleProperty, "NoShow");
                item.Children.Add(noShow);

                var details = new StackLayout { Padding = new Thickness(0, 10, 0, 5) };
                details.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoShow", converter: Resource<IValueConverter>("NegateBooleanConverter")));

                details.Children.Add(Caption("WorkType", 0));
                details.Children.Add(Value("SelectedWorkTypeText"));

                details.Children.Add(Caption("Start", 10));
                details.Children.Add(Row(10,
                    Value("StartDate", "DisplayDateNameConverter"),
                    Value("StartTime", "TimeSpanDisplayTimeConverter")));

                details.Children.Add(Caption("Finish", 10));
                details.Children.Add(Row(10,
                    Value("FinishDate", "DisplayDateNameConverter"),
                    Value("FinishTime", "TimeSpanDisplayTimeConverter")));

                details.Children.Add(Caption("Break", 10));
                // The break row holds the start time, the minute count and a fixed "Minutes" unit
                // label, with 5 units of spacing instead of the 10 used by the start and finish
                // rows.
                details.Children.Add(Row(5,
                    Value("BreakStartTime", "TimeSpanDisplayTimeConverter"),
                    Value("BreakMinutes"),
                    new Label { Text = "Minutes", Style = Resource<Style>("dd") }));

                // The caption and the duration show only when ValidWorkTimes is true. The message
                // view below uses the negated binding, so exactly one of the two is visible.
                var workedHoursCaption = Caption("Worked Hours", 10);
                workedHoursCaption.SetBinding(VisualElement.IsVisibleProperty, "ValidWorkTimes");
                details.Children.Add(workedHoursCaption);

                var duration = Value("Duration");
                duration.SetBinding(VisualElement.IsVisibleProperty, "ValidWorkTimes");
                details.Children.Add(duration);

                var message = new Label { Style = Resource<Style>("error") };
                message.SetBinding(Label.TextProperty, "Message");

                var messageView = new ContentView
                {
                    Padding = new Thickness(0, 10, 0, 0),
                    Content = message
                };
                messageView.SetBinding(VisualElement.IsVisibleProperty, new Binding("ValidWorkTimes", converter: Resource<IValueConverter>("NegateBooleanConverter")));
                details.Children.Add(messageView);

                item.Children.Add(details);
                item.Children.Add(new BoxView { Style = Resource<Style>("separator") });

                return new ViewCell { View = item };
            }

            /// <summary>
            /// The top value is the gap above the caption. For example, Caption("Start", 10) gives
            /// Padding Thickness(0, 10, 0, 0).
            /// </summary>
            Label Caption(string text, double top)
            {
                return new Label
                {
                    Text = text,
                    Style = Resource<Style>("dt"),
                    Padding = new Thickness(0, top, 0, 0)
                };
            }

            /// <summary>
            /// With no converterKey, Text binds to the path directly. With a key such as
            /// "TimeSpanDisplayTimeConverter", the converter is looked up through Resource on each
            /// call.
            /// </summary>
            Label Value(string path, string converterKey = null)
            {
                var label = new Label { Style = Resource<Style>("dd") };
                if (converterKey == null)
                    label.SetBinding(Label.TextProperty, path);
                else
                    label.SetBinding(Label.TextProperty, new Binding(path, converter: Resource<IValueConverter>(converterKey)));
                return label;
            }

            static StackLayout Row(double spacing, params View[] children)
            {
                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = spacing
                };
                foreach (var child in children)
                    row.Children.Add(child);
                return row;
            }

            /// <summary>
            /// Returns the first match in parentValues order and skips entries that are not
            /// VisualElements. If nothing matches, it indexes the application's dictionary, which
            /// throws KeyNotFoundException for an absent key. A value of the wrong type throws
            /// InvalidCastException.
            /// </summary>
            T Resource<T>(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                        return (T)value;
                }

                return (T)Application.Current.Resources[key];
            }
        }
    }
}
