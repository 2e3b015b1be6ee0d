/*
 * Converts SyncSource values to their captions and back, and tells which sources have inputs. The
 * reverse dictionary is built from the forward one when the type is initialised, so every caption
 * must be unique. Otherwise ToDictionary throws and the type fails to initialise.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes;

#endregion Using Directives

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public static class SyncSourceHelpers
    {
        private static readonly Dictionary<SyncSource, string> displayStrings = new Dictionary<SyncSource, string>
        {
            {SyncSource.Int, "Int"},
            {SyncSource.Word, "Word"},
            {SyncSource.AES, "AES"},
            {SyncSource.Pal, "PAL"},
            {SyncSource.Ntsc, "NTSC"},
            {SyncSource.Madi, "MADI"},
            {SyncSource.Ocp, "OCP"},
            {SyncSource.Blii, "BLII/X-Light"},
            {SyncSource.Dante, "Dante Expander"},
            {SyncSource.BliiMadi, @"BLII MADI"},
            {SyncSource.Video, @"Video"},
            // The captions of 150's system clock buttons.
            {SyncSource.Previous, "Previous"},
            {SyncSource.Generator, "Generator"},
            {SyncSource.InterfaceSlO, "Interface SlO"},
        };
        private static readonly Dictionary<string, SyncSource> syncSources = displayStrings.ToDictionary(x => x.Value, x => x.Key);
        /// <summary>
        /// A source with no caption gives an empty string rather than throwing.
        /// </summary>
        public static string ToDisplayString(this SyncSource syncSource) => !displayStrings.ContainsKey(syncSource) ? string.Empty : displayStrings[syncSource];

        /// <summary>
        /// Lookup uses the default, case-sensitive string comparison. When there is no match,
        /// result is set to SyncSource.Int and the method returns false, so callers must check the
        /// return value.
        /// </summary>
        public static bool ToSyncSource(this string displayString, out SyncSource result)
        {
            if (!syncSources.ContainsKey(displayString))
            {
                result = SyncSource.Int;
                return false;
            }

            result = syncSources[displayString];
            return true;
        }

        /// <summary>
        /// Only these five sources report true; every other value, including unlisted ones, returns
        /// false.
        /// </summary>
        public static bool HasInputs(this SyncSource syncSource)
        {
            switch (syncSource)
            {
                case SyncSource.Madi:
                case SyncSource.Ocp:
                case SyncSource.Blii:
                case SyncSource.BliiMadi:
                case SyncSource.Video:
                    return true;
                default:
                    return false;
            }
        }
    }
}
