using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    public static class PresetUISectionEx
    {
        /// <summary>The name a preset section is shown under: its Description, else the value's name.</summary>
        public static string FullDisplayName(this PresetUISection section)
        {
            return section.ToDescription();
        }
    }
}
