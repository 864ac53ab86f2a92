using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace DorraNor.Bindings
{
    /// <summary>
    /// Time picker whose time can be empty: NullableTime follows the picked Time, and a time set
    /// on NullableTime is shown; Placeholder is the text for no time.
    /// </summary>
    public class ExtendedTimePicker : TimePicker
    {
        // The format a time is shown in; while there is no time, Format holds the placeholder.
        private string timeFormat;

        public static readonly BindableProperty NullableTimeProperty = BindableProperty.Create(nameof(NullableTime), typeof(TimeSpan?), typeof(ExtendedTimePicker), null, BindingMode.TwoWay, propertyChanged: OnNullableTimeChanged);

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(ExtendedTimePicker), string.Empty);

        public TimeSpan? NullableTime
        {
            get => (TimeSpan?)GetValue(NullableTimeProperty);
            set => SetValue(NullableTimeProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public ExtendedTimePicker()
        {
            // The picker's dialog focuses it and unfocuses it when it closes, so a picked time equal
            // to the shown one is handed on too.
            Unfocused += (s, e) => NullableTime = Time;
            timeFormat = Format;
            ShowFormat();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == TimeProperty.PropertyName)
            {
                NullableTime = Time;
            }
            else if (propertyName == FormatProperty.PropertyName && Format != PlaceholderFormat)
            {
                timeFormat = Format;
                ShowFormat();
            }
            else if (propertyName == PlaceholderProperty.PropertyName)
            {
                ShowFormat();
            }
        }

        // A format of the quoted placeholder shows the placeholder whatever the time.
        private string PlaceholderFormat => $"'{Placeholder}'";

        private void ShowFormat()
        {
            // With no time the format is the quoted placeholder, so the picker shows it instead of a time.
            // It is set as a renderer sets a value, which keeps a binding of Format.
            ((IElementController)this).SetValueFromRenderer(FormatProperty, NullableTime == null ? PlaceholderFormat : timeFormat);
        }

        private static void OnNullableTimeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (ExtendedTimePicker)bindable;
            if (newValue is TimeSpan time)
            {
                picker.Time = time;
            }
            picker.ShowFormat();
        }
    }
}
