using System;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// The path sections a preset can be stored from or recalled into on this console (the path presets screen,
        /// 196, offers them all for a console register file): every section but the markers (Unknown, None), the
        /// whole-path choices (WholePathSection, PathPresetSection, ConsoleRegisterFile) and those of another
        /// console family.
        /// </summary>
        public static IEnumerable<PresetUISection> GetValidPresetUISections()
        {
            return Enum.GetValues(typeof(PresetUISection)).Cast<PresetUISection>()
                .Where(section => section != PresetUISection.Unknown && section != PresetUISection.None
                                  && section != PresetUISection.WholePathSection && section != PresetUISection.PathPresetSection
                                  && section != PresetUISection.ConsoleRegisterFile
                                  && IsPresetUISectionValidForConsoleFamily(section))
                .ToList();
        }

        /// <summary>
        /// Whether the section exists on this console's family: a section named for the broadcast family exists on
        /// the broadcast family only; every other section on every family (the broadcast family converts the
        /// following family's data).
        /// </summary>
        public static bool IsPresetUISectionValidForConsoleFamily(PresetUISection section)
        {
            switch (section)
            {
                case PresetUISection.EqualiserSectionBroadcastFamily:
                case PresetUISection.DynamicsSectionBroadcastFamily:
                    return global::Options.Options.IsBroadcastFamily;
                default:
                    return true;
            }
        }
    }
}
