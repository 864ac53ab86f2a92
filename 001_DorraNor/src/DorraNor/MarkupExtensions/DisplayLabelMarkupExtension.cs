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

        /// <summary>
        /// Words put before or after the label, e.g. "Equipment" + "Taken From Vehicle".
        /// </summary>
        public string Prefix { get; set; }
        public string Suffix { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            return string.Join(" ", new[] { Prefix, AppSetupProvider.GetDisplayLabel(LabelKey, DefaultValue, Plural), Suffix }).Trim();
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
