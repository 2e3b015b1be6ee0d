using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Which path presets go with which preset section and path: the path presets screen's argument builder and
    /// file filter (190, 189) ask it, and the channel details (033) allow sections to load each other's presets.
    /// </summary>
    public static class PresetUISectionDisplayUtils
    {
        private static readonly object crossLoadingLock = new object();
        private static readonly HashSet<Tuple<PresetUISection, PresetUISection>> crossLoading = new HashSet<Tuple<PresetUISection, PresetUISection>>();

        /// <summary>Lets presets saved under one section be loaded into another.</summary>
        public static void AllowCrossLoading(PresetUISection savedSection, PresetUISection loadedSection)
        {
            lock (crossLoadingLock)
            {
                crossLoading.Add(Tuple.Create(savedSection, loadedSection));
            }
        }

        /// <summary>
        /// Whether presets of the section can be stored or recalled on a path of the regularity: not with no
        /// section or no path chosen, nor for a section another console family has.
        /// </summary>
        public static bool IsPresetSectionAvailableForRegularity(AssignerRegularity regularity, PresetUISection section)
        {
            return section != PresetUISection.Unknown && section != PresetUISection.None
                   && regularity != AssignerRegularity.NotSet && regularity != AssignerRegularity.Unknown
                   && PresetUISectionEx.IsPresetUISectionValidForConsoleFamily(section);
        }

        /// <summary>Whether a section's store/recall filter applies on a path of the regularity: as for its presets.</summary>
        public static bool IsPresetFilterAvailableForRegularity(AssignerRegularity regularity, PresetUISection section)
        {
            return IsPresetSectionAvailableForRegularity(regularity, section);
        }

        /// <summary>
        /// Whether a section's data saved on a path of one regularity loads into a path of another: the section
        /// must be available on both.
        /// </summary>
        public static bool PresetSectionIsCompatible(PresetUISection section, AssignerRegularity sourceRegularity, AssignerRegularity targetRegularity)
        {
            return IsPresetSectionAvailableForRegularity(sourceRegularity, section)
                   && IsPresetSectionAvailableForRegularity(targetRegularity, section);
        }

        /// <summary>
        /// Whether a path preset file is shown for the section on a path of the regularity: the file holds data that
        /// loads into the section, and that data is compatible with the path.
        /// </summary>
        public static bool PresetDataIsCompatible(PathPresetFileMetadata metadata, PresetUISection section, AssignerRegularity regularity)
        {
            return metadata.SavedPresetUISectionList.Any(savedSection => LoadsInto(savedSection, section))
                   && PresetSectionIsCompatible(section, metadata.SavedPresetPathRegularity, regularity);
        }

        /// <summary>
        /// Data saved under one section loads into: the same section; any section from a whole path; every section
        /// on the path presets section; the plain equaliser into either family's equaliser (as the presets filters
        /// impose it); and a section allowed to cross-load into it.
        /// </summary>
        private static bool LoadsInto(PresetUISection savedSection, PresetUISection loadedSection)
        {
            if (savedSection == loadedSection || savedSection == PresetUISection.WholePathSection
                || loadedSection == PresetUISection.PathPresetSection)
            {
                return true;
            }

            if (savedSection == PresetUISection.EqualiserSection
                && (loadedSection == PresetUISection.EqualiserSectionBroadcastFamily
                    || loadedSection == PresetUISection.EqualiserSectionFollowingFamily))
            {
                return true;
            }

            lock (crossLoadingLock)
            {
                return crossLoading.Contains(Tuple.Create(savedSection, loadedSection));
            }
        }
    }
}
