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

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == TimeProperty.PropertyName)
            {
                NullableTime = Time;
            }
        }

        private static void OnNullableTimeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is TimeSpan time)
            {
                ((ExtendedTimePicker)bindable).Time = time;
            }
        }
    }
}
