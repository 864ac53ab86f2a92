using System;
using Xamarin.Forms;

namespace DorraNor.Bindings
{
    /// <summary>
    /// Date picker whose date can be empty: NullableDate follows the picked Date, and a date set
    /// on NullableDate is shown; Placeholder is the text for no date.
    /// </summary>
    public class ExtendedDatePicker : DatePicker
    {
        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(ExtendedDatePicker), null, BindingMode.TwoWay, propertyChanged: OnNullableDateChanged);

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(ExtendedDatePicker), string.Empty);

        public DateTime? NullableDate
        {
            get => (DateTime?)GetValue(NullableDateProperty);
            set => SetValue(NullableDateProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public ExtendedDatePicker()
        {
            // Date is kept within MinimumDate and MaximumDate, so the date handed on is one allowed.
            DateSelected += (s, e) => NullableDate = e.NewDate;
        }

        private static void OnNullableDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is DateTime date)
            {
                ((ExtendedDatePicker)bindable).Date = date;
            }
        }
    }
}
