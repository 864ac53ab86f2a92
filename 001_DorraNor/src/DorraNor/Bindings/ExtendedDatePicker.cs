using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace DorraNor.Bindings
{
    /// <summary>
    /// Date picker whose date can be empty: NullableDate follows the picked Date, and a date set
    /// on NullableDate is shown; Placeholder is the text for no date.
    /// </summary>
    public class ExtendedDatePicker : DatePicker
    {
        // The format a date is shown in; while there is no date, Format holds the placeholder.
        private string dateFormat;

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
            // The picker's dialog focuses it and unfocuses it when it closes, so a picked date equal
            // to the shown one is handed on too.
            Unfocused += (s, e) => NullableDate = Date;
            dateFormat = Format;
            ShowFormat();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == FormatProperty.PropertyName && Format != PlaceholderFormat)
            {
                dateFormat = Format;
                ShowFormat();
            }
            else if (propertyName == PlaceholderProperty.PropertyName)
            {
                ShowFormat();
            }
        }

        // A format of the quoted placeholder shows the placeholder whatever the date.
        private string PlaceholderFormat => $"'{Placeholder}'";

        private void ShowFormat()
        {
            // With no date the format is the quoted placeholder, so the picker shows it instead of a date.
            // It is set as a renderer sets a value, which keeps a binding of Format.
            ((IElementController)this).SetValueFromRenderer(FormatProperty, NullableDate == null ? PlaceholderFormat : dateFormat);
        }

        private static void OnNullableDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (ExtendedDatePicker)bindable;
            if (newValue is DateTime date)
            {
                picker.Date = date;
            }
            picker.ShowFormat();
        }
    }
}
