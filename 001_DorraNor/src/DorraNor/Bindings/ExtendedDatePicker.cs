using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace DorraNor.Bindings
{
    /// <summary>
    /// Date picker whose NullableDate stays null until a date is picked (the platform renderer
    /// shows Placeholder meanwhile); a picked date is copied to NullableDate and back.
    /// </summary>
    public class ExtendedDatePicker : DatePicker
    {
        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(ExtendedDatePicker), null, BindingMode.TwoWay);

        public DateTime? NullableDate
        {
            get => (DateTime?)GetValue(NullableDateProperty);
            set => SetValue(NullableDateProperty, value);
        }

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(ExtendedDatePicker), default(string));

        public string Placeholder
        {
            get => GetValue(PlaceholderProperty) as string;
            set => SetValue(PlaceholderProperty, value);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Closing the picker on the date it already showed changes no Date, so that counts
            // as picking it too.
            if (propertyName == DateProperty.PropertyName || (propertyName == IsFocusedProperty.PropertyName && !IsFocused && NullableDate == null))
            {
                NullableDate = Date;
            }
            else if (propertyName == NullableDateProperty.PropertyName && NullableDate.HasValue)
            {
                Date = NullableDate.Value;
            }
        }
    }
}
