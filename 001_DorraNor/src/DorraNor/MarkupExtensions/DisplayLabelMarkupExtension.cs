using System;
using DorraNor.Providers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorraNor.MarkupExtensions
{
    /// <summary>
    /// The company's own wording for a label (from app setup), else DefaultValue. The service
    /// provider is not read, so code may call ProvideValue(null).
    /// </summary>
    [ContentProperty(nameof(LabelKey))]
    public class DisplayLabelMarkupExtension : IMarkupExtension<string>
    {
        public string LabelKey { get; set; }
        public string DefaultValue { get; set; }
        public bool Plural { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            return AppSetupProvider.GetDisplayLabel(LabelKey, DefaultValue, Plural);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
