using Xamarin.Forms;

namespace DorraNor.Controls
{
    /// <summary>
    /// Overlay with a running activity indicator, shown while the bound view model is Busy.
    /// </summary>
    public class BusyBinding : ContentView
    {
        public BusyBinding()
        {
            var indicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, "Busy");
            Content = indicator;
        }
    }
}
