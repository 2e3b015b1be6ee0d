/*
 * Builds the naming presets offered for a device or for a run of inputs or outputs. Each preset
 * pairs a title with a command that rewrites names when executed. "Default" restores default
 * values. Each entry of Ranges either sets a device name to the range label or numbers a list of
 * I/O names from that range's first number. The builders are iterators, so nothing, including
 * prefix handling and the copy of the I/O list, runs until the result is enumerated.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AttachedCommandBehavior;
using PRIRORA.DisplayUtils;
using PRIRORA.ViewModel.IO.Device;

namespace PRIRORA.ViewModel.IO
{
    public static class StandardNamingSchemes
    {
        /// <summary>
        /// Maps each range label to its first channel number, which PublishQueue uses as its
        /// starting value.
        /// </summary>
        private static readonly Dictionary<string, int> Ranges = new Dictionary<string, int>
                                                                     {
                                                                         {"1-32", 1},
                                                                         {"33-64", 33},
                                                                         {"65-96", 65},
                                                                         {"97-128", 97}
                                                                     };

        public static IEnumerable<NamingScheme> BuildAllForDevice(DeviceViewModelBase device,
                                                                  string prefix = "")
        {
            yield return new NamingScheme
                             {
                                 Title = "Default",
                                 Apply = new SimpleCommand {ExecuteDelegate = delegate { device.Name.Value = device.Name.DefaultValue; }}
                             };

            // Makes a non-empty prefix end with a space: "Bank" becomes "Bank ", "Bank " is kept
            // as is, and null or empty becomes empty.
            prefix = !string.IsNullOrEmpty(prefix) ? (prefix.Last() != ' ' ? prefix + ' ' : prefix) : string.Empty;
            foreach (var pair in Ranges)
            {
                // The device name is set to this title itself, e.g. "Bank 33-64", not to a number.
                var title = prefix + pair.Key;
                yield return new NamingScheme
                                 {
                                     Title = title,
                                     Apply =
                                         new SimpleCommand
                                             {ExecuteDelegate = delegate { device.Name.Value = title; }}
                                 };
            }
        }

        public static IEnumerable<NamingScheme> BuildAllForInputRange(IEnumerable<IIo> inputs)
        {
            return BuildAllForRange(inputs, "Inputs ");
        }

        public static IEnumerable<NamingScheme> BuildAllForOutputRange(IEnumerable<IIo> outputs)
        {
            return BuildAllForRange(outputs, "Outputs ");
        }

        private static IEnumerable<NamingScheme> BuildAllForRange(IEnumerable<IIo> ios, string prefix)
        {
            // Takes one snapshot of the sequence, so the Default command and every range command
            // act on the same I/O objects.
            var arg = ios.ToArray();
            yield return new NamingScheme
                             {
                                 Title = "Default",
                                 Apply = new SimpleCommand {ExecuteDelegate = delegate { ResetToDefault(arg); }}
                             };

            foreach (var pair in Ranges)
            {
                // Copied on each iteration so every command captures its own range entry.
                var pair1 = pair;
                yield return new NamingScheme
                                 {
                                     Title = prefix + pair.Key,
                                     Apply = new SimpleCommand {ExecuteDelegate = delegate { PublishQueue(arg, pair1.Value); }}
                                 };
            }
        }

        private static void ResetToDefault(IEnumerable<IIo> ios)
        {
            foreach (var io in ios)
            {
                io.Name.Value = io.Name.DefaultValue;
            }
        }

        private static void PublishQueue(IEnumerable<IIo> ios, int i)
        {
            foreach (var io in ios)
            {
                // Numbers every I/O in order from the start value, so a start of 33 with three
                // items gives "33", "34" and "35", whatever the label's upper bound.
                io.Name.Value = (i++).ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
