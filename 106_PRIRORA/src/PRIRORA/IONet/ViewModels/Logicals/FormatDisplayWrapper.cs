using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using JetBrains.Annotations;

namespace PRIRORA.IONet.ViewModels.Logicals
{
    /// <summary>
    ///     Wraps a FormatId for use in a wpf combobox so it can display a specific string.
    /// </summary>
    public struct FormatDisplayWrapper
    {
        [CanBeNull]
        private readonly string _name;


        public FormatDisplayWrapper(FormatId formatId, [CanBeNull] string name = null)
        {
            FormatId = formatId;
            _name = name;
        }

        public FormatId FormatId { get; }

#pragma warning disable CS8603 // Possible null reference return.
        public override string ToString()
        {
            // When no display name is given, the combobox shows the format's own name.
            return _name ?? FormatId.Name;
        }
#pragma warning restore CS8603 // Possible null reference return.
    }
}
