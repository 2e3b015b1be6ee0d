/*
 * Base type whose name members all return string.Empty.
 */
namespace DisplayUtils
{
    internal abstract class PluginListPluginEventArgs : PRIRORA.DisplayUtils.DisplayStrings.IRepresentsNameValue
    {
        protected PluginListPluginEventArgs()
        {
        }

        public string LongName => string.Empty;

        public string ShortName => string.Empty;

        public string FormatComponent => string.Empty;
    }
}
