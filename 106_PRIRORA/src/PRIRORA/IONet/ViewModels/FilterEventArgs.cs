using System;

namespace PRIRORA.IONet.ViewModels
{
    /// <summary>
    /// Tells that a tag filter was applied.
    /// </summary>
    public class FilterEventArgs : EventArgs
    {
        public FilterEventArgs(FilterArguments filterArguments)
        {
            FilterArguments = filterArguments;
        }

        public FilterArguments FilterArguments { get; }
    }
}
