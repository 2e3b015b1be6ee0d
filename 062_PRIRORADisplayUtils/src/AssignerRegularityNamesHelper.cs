/*
 * Turns AssignerRegularity values into display text and back again. Two static tables supply full
 * names and, for eleven channel-like values, shorter names. A value missing from a table falls
 * back to its full name or its enum name. The static constructor runs after the field
 * initializers. It walks every enum value that AssignerRegularityHelper.AnyValidRegulars accepts
 * and builds a reverse map from both name forms, storing null for any name claimed more than once.
 * GetRegularity reads that map, returning NotSet for unknown names and asserting on ambiguous
 * ones.
 */
using Options;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Extension methods to obtain the short or long display names for a AssignerRegularity.
    /// </summary>
    public static class AssignerRegularityNamesHelper
    {
        /// <summary>
        /// Display names for each AssignerRegularity.
        /// </summary>
        private static readonly Dictionary<AssignerRegularity, string> displayNames = new Dictionary<AssignerRegularity, string>()
        {
            { AssignerRegularity.NotSet, "Not Set" },
            { AssignerRegularity.Strip, "Strip" },
            { AssignerRegularity.FaderTile, "Fader Tile" },
            { AssignerRegularity.ControlSurface, "Control Surface" },
            { AssignerRegularity.Console, "Console" },
            { AssignerRegularity.InputChannel, "Input Channel" },
            { AssignerRegularity.DryInputChannel, "Dry Input Channel" },
            { AssignerRegularity.Aux, "Aux" },
            { AssignerRegularity.DryAux, "Dry Aux" },
            { AssignerRegularity.Stem, "Stem" },
            { AssignerRegularity.DryStem, "Dry Stem" },
            { AssignerRegularity.Master, "Master" },
            { AssignerRegularity.DryMaster, "Dry Master" },
            { AssignerRegularity.RackObject, "Rack Object" },
            { AssignerRegularity.RackSlot, "Rack Slot" },
            { AssignerRegularity.Rack, "Rack" },
            { AssignerRegularity.RackMeter, "Rack Meter" },
            { AssignerRegularity.VCA, "VCA" },
            { AssignerRegularity.SoloBus, "Solo Bus" },
            { AssignerRegularity.SoloChannel, "Solo Channel" },
            { AssignerRegularity.MatrixChannel, "Matrix Channel" },
            { AssignerRegularity.MatrixBus, "Matrix" },
            { AssignerRegularity.TalkbackChannel, "Talkback Channel" },
            { AssignerRegularity.TrackBus, "Track Bus" },
            { AssignerRegularity.MixMinusBus, "Mix Minus" },
            { AssignerRegularity.AFLBus, "AFL" },
            { AssignerRegularity.PFLBus, "PFL" },
            { AssignerRegularity.ToneBus, "Tone Bus" },
            { AssignerRegularity.IdentBus, "Ident Bus" },
            { AssignerRegularity.AutomixGroup, "Auto Mix Group" },
            { AssignerRegularity.PhysicalControlSurface, "Local Control Surface" },
            { AssignerRegularity.CommControlSurface, "Remote Control Surface" },
            { AssignerRegularity.DAW, "DAW" },
            { AssignerRegularity.DAWChannel, "DAW Channel" },
            { AssignerRegularity.OSCGroup, "TB Group" },
            { AssignerRegularity.OSCPathRegularity, "OSC Path" },
            { AssignerRegularity.OutputSelector, "Monitor Section" },
            { AssignerRegularity.StudioMonitor, "Studio Monitor" },
            { AssignerRegularity.PRIRORA12, "PRIRORA12" },
            { AssignerRegularity.AnalogInPortRegularity, "Analogue IN" },
            { AssignerRegularity.DigitalInPortRegularity, "Digital IN" },
            { AssignerRegularity.UsbInPortRegularity, "Playback Return" },
            { AssignerRegularity.TalkbackPortRegularity, "Talkback" },
            { AssignerRegularity.MonitorAlignPortRegularity, "Monitor OUT" },
            { AssignerRegularity.AnalogOutPortRegularity, "Line OUT" },
            { AssignerRegularity.HeadphonesPortRegularity, "Headphone OUT" },
            { AssignerRegularity.AFLPortRegularity, "AFL" },

            // OCP versions of Channels
            { AssignerRegularity.OcpInputChannel, "OCP Input Channel" },
            { AssignerRegularity.OcpDryInputChannel, "OCP Dry Input Channel" },
            { AssignerRegularity.OcpAux, "OCP Aux" },
            { AssignerRegularity.OcpDryAux, "OCP Dry Aux" },
            { AssignerRegularity.OcpStem, "OCP Stem" },
            { AssignerRegularity.OcpDryStem, "OCP Dry Stem" },
            { AssignerRegularity.OcpMaster, "OCP Master" },
            { AssignerRegularity.OcpDryMaster, "OCP Dry Master" },
            { AssignerRegularity.OcpSoloChannel, "OCP Solo Channel" },
            { AssignerRegularity.OcpMatrixChannel, "OCP Matrix Channel" },
            { AssignerRegularity.OcpTalkbackChannel, "OCP Talkback Channel" },
            { AssignerRegularity.OcpTrackBus, "OCP Track Bus" },
            { AssignerRegularity.OcpMixMinusBus, "OCP Mix Minus" },
            { AssignerRegularity.OcpAFLBus, "OCP AFL" },
            { AssignerRegularity.OcpPFLBus, "OCP PFL" },
            { AssignerRegularity.OcpToneBus, "OCP Tone Bus" },
            { AssignerRegularity.OcpIdentBus, "OCP Ident Bus" },
        };

        /// <summary>
        /// Only these eleven values have a shorter name; ShorterFullDisplayName returns the full
        /// name for every other value. Each entry differs from its own full name (InputChannel is
        /// "Input Channel" versus "Channel"), so the constructor adds both forms to the reverse
        /// map.
        /// </summary>
        private static readonly Dictionary<AssignerRegularity, string> shortDisplayNames = new Dictionary<AssignerRegularity, string>()
        {
            { AssignerRegularity.InputChannel, "Channel" },
            { AssignerRegularity.DryInputChannel, "Dry Channel" },
            { AssignerRegularity.SoloChannel, "Solo Chan" },
            { AssignerRegularity.MatrixChannel, "Matrix Chan" },
            { AssignerRegularity.TalkbackChannel, "Talkback Chan" },
            { AssignerRegularity.DAWChannel, "DAW Chan" },

            { AssignerRegularity.OcpInputChannel, "OCP Channel" },
            { AssignerRegularity.OcpDryInputChannel, "OCP Dry Channel" },
            { AssignerRegularity.OcpSoloChannel, "OCP Solo Chan" },
            { AssignerRegularity.OcpMatrixChannel, "OCP Matrix Chan" },
            { AssignerRegularity.OcpTalkbackChannel, "OCP Talkback Chan" },
        };

        /// <summary>
        /// C# runs every static field initializer before the static constructor body, so both
        /// tables and this trace are ready when the constructor uses them.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource($"{nameof(AssignerRegularityNamesHelper)}", SourceLevels.Information);

        /// <summary>
        /// Handles reverse lookup in GetRegularity.
        /// </summary>
        private static readonly Dictionary<string, AssignerRegularity?> reverseLookup;

        /// <summary>
        /// Initializes reverseLookup before it is first used.
        /// </summary>
        static AssignerRegularityNamesHelper()
        {
            //
            // Build a dictionary for reverse lookups by GetRegularity.
            // If there are duplicates, set the value to null.
            //
            var newReverseLookup = new Dictionary<string, AssignerRegularity?>();

            // The first value to claim a name is stored, and any later claim turns the entry into
            // null, so the order of enum values does not change which names end up ambiguous.
            foreach (AssignerRegularity nextRegularity in Enum.GetValues(typeof(AssignerRegularity)))
            {
                // Values rejected here get no reverse entry. GetRegularity then returns NotSet for
                // their names, even though FullDisplayName still produces them.
                if (AssignerRegularityHelper.AnyValidRegulars(nextRegularity))
                {
                    // Add entries for both long and short display names
                    // Primary version is FullDisplayName
                    string longDisplayName = nextRegularity.FullDisplayName();

                    // Example: AFLBus and AFLPortRegularity both display as "AFL". If both pass
                    // the validity check, the second finds the key, and the entry becomes null
                    // instead of keeping either value.
                    if (newReverseLookup.ContainsKey(longDisplayName))
                    {
                        // This will cause GetRegularity() to fail at runtime
                        newReverseLookup[longDisplayName] = null;

                        string message = $"{nameof(AssignerRegularityNamesHelper)} duplicate name {longDisplayName} when building reverse lookup";
                        // Live and broadcast families are the ones GetRegularity accepts without
                        // asserting, so there an ambiguous name is reported through
                        // PriroraAssert.Fail; other families only log it at Information level.
                        if (Options.Options.IsLiveFamily || Options.Options.IsBroadcastFamily)
                        {
                            PriroraAssert.Fail(message);
                        }
                        else
                        {
                            trace.TraceEvent(TraceEventType.Information, message);
                        }
                    }
                    else
                    {
                        // The value is stored as a nullable so that null can mark ambiguity, while
                        // a stored NotSet still reads as a real match.
                        newReverseLookup.Add(longDisplayName, nextRegularity);
                    }

                    // Add shorter display name unless it's the same as the long name
                    string shortDisplayName = nextRegularity.ShorterFullDisplayName();
                    // Values without a short name get their full name back. Without this check
                    // they would collide with their own full-name entry and null it.
                    if (shortDisplayName != longDisplayName)
                    {
                        // A short name may also match another value's full or short name, and the
                        // same null marking then applies.
                        if (newReverseLookup.ContainsKey(shortDisplayName))
                        {
                            // This will cause GetRegularity() to fail at runtime
                            newReverseLookup[shortDisplayName] = null;

                            string message = $"{nameof(AssignerRegularityNamesHelper)} duplicate name {shortDisplayName} when adding shorter name to reverse lookup";
                            if (Options.Options.IsLiveFamily || Options.Options.IsBroadcastFamily)
                            {
                                PriroraAssert.Fail(message);
                            }
                            else
                            {
                                trace.TraceEvent(TraceEventType.Information, message);
                            }
                        }
                        else
                        {
                            newReverseLookup.Add(shortDisplayName, nextRegularity);
                        }
                    }
                }
            }

            // The field is readonly, so this is the only place the map is set, and no code here
            // adds to it afterwards.
            reverseLookup = newReverseLookup;
        }

        /// <summary>
        /// This sets the display name, preferring the longer version.
        /// </summary>
        /// <param name="regularity"> - AssignerRegularity</param>
        /// <returns> - String representing the displayable name.</returns>
        public static string FullDisplayName(this AssignerRegularity regularity)
        {
            // Example: MatrixBus returns "Matrix", while RackDevice, which has no entry, returns
            // "RackDevice" from ToString().
            if (AssignerRegularityNamesHelper.displayNames.ContainsKey(regularity))
            {
                return AssignerRegularityNamesHelper.displayNames[regularity];
            }

            return regularity.ToString();
        }

        /// <summary>
        /// Some AssignerRegularities have longer display names that may not fit on
        /// smaller displays.
        /// </summary>
        /// <param name="regularity"> - AssignerRegularity</param>
        /// <returns>
        /// - String representing the displayable name if have a shorter and longer name, the
        /// longer name otherwise.
        /// </returns>
        public static string ShorterFullDisplayName(this AssignerRegularity regularity)
        {
            // Example: DAWChannel gives "DAW Chan"; Aux has no short entry and goes through
            // FullDisplayName to "Aux".
            if (shortDisplayNames.TryGetValue(regularity, out string result))
            {
                return result;
            }

            return regularity.FullDisplayName();
        }

        /// <summary>
        /// Check if a given display name if in the 'regularity lookup'.
        /// </summary>
        /// <param name="displayName"> The display name to lookup, should be Long or Short</param>
        /// <returns>
        /// The AssignerRegularity
        ///
        /// If displayName is not in lookup, returns AssignerRegularity.NotSet.
        /// If displayName is in lookup but maps to more than one entry, fails an assert and returns AssignerRegularity.NotSet
        /// </returns>
        public static AssignerRegularity GetRegularity(this string displayName)
        {
            // The reverse lookup is meant for live and broadcast families; any other family
            // reaches PriroraAssert.Fail here, before the lookup.
            if (!Options.Options.IsLiveFamily && !Options.Options.IsBroadcastFamily)
            {
                PriroraAssert.Fail($"{nameof(AssignerRegularityNamesHelper)}.GetRegularity() shouldn't be used.");
            }

            // The default string comparer makes matching exact and case-sensitive: "Dry Channel"
            // finds DryInputChannel, but "dry channel" finds nothing. A null displayName makes
            // Dictionary.TryGetValue throw ArgumentNullException.
            if (!reverseLookup.TryGetValue(displayName, out AssignerRegularity? result))
            {
                return AssignerRegularity.NotSet;
            }

            // Null is the marker the static constructor writes for a name shared by two or more
            // values.
            if (result == null)
            {
                PriroraAssert.Fail($"{nameof(AssignerRegularityNamesHelper)}.GetRegularity() called with displayName {displayName} which maps to more than one Regularity.");
                return AssignerRegularity.NotSet;
            }

            return result.Value;
        }
    }
}
