using Options;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Helper methods for dealing with ChannelModes.
    /// </summary>
    public static class ChannelModesUtilities
    {
        /// <summary>
        /// Runs before the static constructor, which uses trace through GetNumLegs for any unknown
        /// mode.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("ChannelModesUtilities");
        private static readonly List<ChannelModes> validChannelModes = new List<ChannelModes>();
        /// <summary>
        /// Keyed on (format name, leg count). Modes without a format use an empty name, so they are
        /// told apart only by their leg count.
        /// </summary>
        private static readonly Dictionary<Tuple<string, int>, ChannelModes> nameToChannelMode = new Dictionary<Tuple<string, int>, ChannelModes>();

        static ChannelModesUtilities()
        {
            // Collects the modes whose field carries HasTopSpeakers(true). Unmarked fields have a
            // null attribute and are filtered out.
            var topSpeakerChannelModes = new HashSet<ChannelModes>(AttributeHelpers
                .GetFromEnumEntries<ChannelModes, HasTopSpeakersAttribute>()
                .Where(x => x.Value != null)
                .Where(x => x.Value.HasTopSpeakers)
                .Select(x => x.Key));

            var sideSpeakerChannelModes = new HashSet<ChannelModes>(AttributeHelpers
                .GetFromEnumEntries<ChannelModes, HasSideSpeakersAttribute>()
                .Where(x => x.Value != null)
                .Where(x => x.Value.HasSideSpeakers)
                .Select(x => x.Key));

            // Every mode is added to nameToChannelMode, including modes that the option checks
            // below leave out of validChannelModes. This lets GetChannelMode still resolve them.
            foreach (ChannelModes mode in (ChannelModes[])Enum.GetValues(typeof(ChannelModes)))
            {
                FormatId formatId = GetFormatId(mode);
                var formatName = formatId != null ? formatId.Name : string.Empty;
                var numLegs = GetNumLegs(mode);
                // Add throws on a duplicate key, so no two modes may share both format name and
                // leg count. For example, 7.1, 5.1.2 and 4.0.4 all have 8 legs but differ by name,
                // and EightWide has no format name.
                nameToChannelMode.Add(new Tuple<string, int>(formatName, numLegs), mode);

                // Modes needing top speakers are left out of ValidChannelModes when the options do
                // not support them.
                if (topSpeakerChannelModes.Contains(mode) && !Options.Options.SupportsTopSpeakers)
                {
                    continue;
                }

                if (sideSpeakerChannelModes.Contains(mode) && !Options.Options.SupportsSideSpeakers)
                {
                    continue;
                }

                validChannelModes.Add(mode);
            }
        }

        /// <summary>
        /// The list of ChannelModes that are valid for this hardware. For instance this will
        /// exclude modes that require side speakers where these are not supported.
        /// </summary>
        public static IReadOnlyList<ChannelModes> ValidChannelModes => validChannelModes;

        /// <summary>
        /// The format ID used to refer to this ChannelModes.
        /// Returns null if there is not a one to one relationship with a format.
        /// </summary>
        public static FormatId GetFormatId(ChannelModes channelMode)
        {
            // NumComponents is the leg count. For example, "5.1" is 5 + 1 = 6 and "7.1.4" is 7 + 1
            // + 4 = 12.
            switch (channelMode)
            {
                case ChannelModes.Mono:
                    return new FormatId("Mono", 1);
                case ChannelModes.Stereo:
                    return new FormatId("Stereo", 2);
                case ChannelModes.LCR:
                    return new FormatId("LCR", 3);
                case ChannelModes.FourNought:
                    return new FormatId("4.0", 4);
                case ChannelModes.FiveOne:
                    return new FormatId("5.1", 6);
                case ChannelModes.SevenOne:
                    return new FormatId("7.1", 8);
                case ChannelModes.FiveOneTwo:
                    return new FormatId("5.1.2", 8);
                case ChannelModes.FiveOneFour:
                    return new FormatId("5.1.4", 10);
                case ChannelModes.SevenOneTwo:
                    return new FormatId("7.1.2", 10);
                case ChannelModes.SevenOneFour:
                    return new FormatId("7.1.4", 12);
                case ChannelModes.FourZeroFour:
                    return new FormatId("4.0.4", 8);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Helper function to return the number of speakers/legs for a given channel mode, as the
        /// user would understand it. e.g. '5.1' has 6 speakers.
        /// </summary>
        public static int GetNumLegs(ChannelModes channelMode)
        {
            // Formatted modes take their leg count from GetFormatId, so that switch and this one
            // must not both list the same mode.
            if (GetFormatId(channelMode) is FormatId formatId)
            {
                return formatId.NumComponents;
            }

            switch (channelMode)
            {
                case ChannelModes.None:
                    return 0;
                case ChannelModes.FourWide:
                    return 4;
                case ChannelModes.EightWide:
                    return 8;
                case ChannelModes.TwelveWide:
                    return 12;
                case ChannelModes.SixteenWide:
                    return 16;
                case ChannelModes.TwentyfourWide:
                    return 24;
                case ChannelModes.ThirtyTwoWide:
                    return 32;
                default:
                    // Unknown modes are logged and count as 0 legs, the same as None.
                    trace.TraceEvent(TraceEventType.Error, 0, "GetNumLegs() passed unknown ChannelModes entry {0}", channelMode);
                    return 0;
            }
        }

        /// <summary>
        /// Helper function to return the description of a given channel mode.
        /// </summary>
        public static string GetChannelModeDescription(ChannelModes mode)
        {
            return mode.ToDescription();
        }

        /// <summary>
        /// Attempts to find a ChannelModes for given a formatName and numLegs. i.e.  "Mono", 1, or
        /// "5.1", 6.
        /// </summary>
        /// <returns>
        /// Returns the ChannelModes; or if none could be found, logs an error and returns
        /// ChannelModes.None
        /// </returns>
        public static ChannelModes GetChannelMode(string formatName, int numLegs)
        {
            // A null name is treated as empty so it matches the modes that have no format, such as
            // (null, 16), which gives SixteenWide.
            if (!nameToChannelMode.TryGetValue(new Tuple<string, int>(formatName ?? string.Empty, numLegs), out ChannelModes result))
            {
                result = ChannelModes.None;
                trace.TraceEvent(TraceEventType.Error, 0, "Failed to find ChannelModes for \"{0}\", {1}", formatName, numLegs);
            }

            return result;
        }
    }
}
