// Stand-in for Xamarin.CommunityToolkit.Effects.StatusBarEffect: pages set the status bar colour
// as an attached property; the phone has no status bar, so the colour is only kept.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>
    /// Attached property Color of a page (xct:StatusBarEffect.Color).
    /// </summary>
    public static class StatusBarEffect
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.CreateAttached("Color", typeof(Color), typeof(StatusBarEffect), Color.Default);

        public static Color GetColor(BindableObject bindable) => (Color)bindable.GetValue(ColorProperty);

        public static void SetColor(BindableObject bindable, Color value) => bindable.SetValue(ColorProperty, value);
    }
}
