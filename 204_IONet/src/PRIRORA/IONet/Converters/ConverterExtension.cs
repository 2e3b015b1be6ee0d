using System;
using System.Windows.Markup;

namespace PRIRORA.IONet.Converters
{
    /// <summary>
    /// A converter that markup names in place, as <c>Converter={converters:Name}</c> (the setup menu's IO pages, 150):
    /// the markup extension gives the converter itself.
    /// </summary>
    public abstract class ConverterExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
