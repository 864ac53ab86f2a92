/*
 * Declares a view that exposes a two-way bindable FilePath string and does no drawing of its own.
 */
using System;
using Xamarin.Forms;

namespace DorraNor.Bindings
{
    public class PDFViewerView : View
    {
        public static readonly BindableProperty FilePathProperty = BindableProperty.Create(nameof(FilePath), typeof(string), typeof(PDFViewerView), null, BindingMode.TwoWay);

        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set
            {
                // The ordinal comparison skips both SetValue and the extra change notification
                // when the path is unchanged.
                if (string.Equals(FilePath, value, StringComparison.Ordinal)) return;
                SetValue(FilePathProperty, value);
                OnPropertyChanged();
            }
        }

        public PDFViewerView()
        {
        }
    }
}
