/*
 * Label that renders a Title followed by a " *" marker when Required is true, with each span
 * styled from application resources. Whenever either property changes, OnPropertyChanged rebuilds
 * FormattedText from scratch, so the label's own Text is not used for this content.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace DorraNor.Controls
{
    public class RequiredLabel : Label
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(RequiredLabel), default(string), BindingMode.TwoWay);

        public string Title
        {
            get => GetValue(TitleProperty) as string;
            set
            {
                // Because the comparison is ordinal, a change of case alone still counts as a new
                // title and triggers a rebuild.
                if (string.Equals(Title, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(TitleProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty RequiredProperty = BindableProperty.Create(nameof(Required), typeof(bool), typeof(RequiredLabel), false, BindingMode.TwoWay);

        public bool Required
        {
            get => Convert.ToBoolean(GetValue(RequiredProperty));
            set
            {
                if (Required == value)
                {
                    return;
                }

                SetValue(RequiredProperty, value);
                OnPropertyChanged();
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // SetValue raises this as well, so a value set by a binding rather than through the
            // property setter still refreshes the text.
            if (propertyName == TitleProperty.PropertyName ||
                propertyName == RequiredProperty.PropertyName)
            {
                SetLabelFormattedText();
            }
        }

        private void SetLabelFormattedText()
        {
            var formattedString = new FormattedString();
            formattedString.Spans.Add(new Span()
            {
                Text = Title,
                Style = (Style)Application.Current.Resources["dt"]
            });

            // When Required is false, only the title span is added and no marker appears.
            if (Required)
            {
                formattedString.Spans.Add(new Span()
                {
                    Text = " *",
                    Style = (Style)Application.Current.Resources["label-required-indicator"]
                });
            }
            // Assigning a new FormattedString replaces the previous spans entirely rather than
            // appending to them.
            FormattedText = formattedString;
        }

        public RequiredLabel()
        {
        }
    }
}
