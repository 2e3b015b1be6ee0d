/*
 * Reports to displays, as a single version entry, whether an update file can be exported for a
 * 020-family Dante sound card. UpdateVersion first checks the card variant. ReadRequiredVersion
 * then looks the variant up in a fixed file-name table and reads the second line of that file
 * under the executable's BrooklynSoftware directory. SetNowVersionList wraps the outcome in a
 * one-item version list and sends it through the inherited SendToDisplays. ForceVersionListPush
 * sends an error entry with no path, and values coming from displays are ignored because Input is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System.Diagnostics;
using PRIRORA.RalneRen.Platform;
using ConsoleHardwareConfiguration = PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.AssignerLib;

namespace AudioEngine
{
    /// <summary>
    /// Only supports 020 Cards (not Edge/DX cards) with DanteBrooklynSoftware_020_Mezzanine_version.txt file or
    /// optional DanteBrooklynSoftware_D020X1_version.txt or DanteBrooklynSoftware_D020X3_version.txt file.
    /// </summary>
    internal sealed class BrooklynSoftware : AssignerFunction
    {
        #region Fields And Properties
        //Fields
        const string DirectoryName = "BrooklynSoftware";
        private readonly string _displayName;

        private static readonly SeverityTraceSource s_severityTraceSource = new SeverityTraceSource("BrooklynSoftwareVersionListFunction", SourceLevels.Information);
        /// <summary>
        /// Only these three variants have a file name, so a variant that passes the 020 check in
        /// UpdateVersion but is absent here is logged by ReadRequiredVersion and ends as "Missing
        /// update file".
        /// </summary>
        private static readonly Dictionary<ConsoleHardwareConfiguration.DspSoundCardHardwareVariant, string> s_fileNameMap = new Dictionary<ConsoleHardwareConfiguration.DspSoundCardHardwareVariant, string>
        {
            { ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.Mezz020, "DanteBrooklynSoftware_020_Mezzanine_version.txt" },
            { ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.D020X1, "DanteBrooklynSoftware_D020X1_version.txt" },
            { ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.D020X3, "DanteBrooklynSoftware_D020X3_version.txt" },
        };
        private string DspDisplayName { get { return _displayName; } }

        #endregion
        /// <summary>
        /// The assigner property name is the given name plus a fixed suffix, so "Dsp1" gives
        /// "Dsp1DspBrooklynSoftwareVersionData"; the display name only prefixes log text and the
        /// entry title.
        /// </summary>
        public BrooklynSoftware(string propertyName, string displayName)
            : base(propertyName + "DspBrooklynSoftwareVersionData", AssignerRegularity.None)
        {
            _displayName = displayName;
        }

        public void UpdateVersion(ConsoleHardwareConfiguration.DspSoundCardHardwareVariant cardVariant)
        {
            // A rejected variant never reaches the file read, and export stays disabled.
            if (!ConsoleHardwareConfiguration.DspSoundCardHardwareVariantHelpers.Is020HardwareVariant(cardVariant))
            {
                s_severityTraceSource.TraceEvent(TraceEventType.Error, 0, DspDisplayName + " unsupported 020 card hardware variant: " + cardVariant.ToDescription());
                SetNowVersionList(string.Empty, string.Empty, "Error: No current version");
                return;
            }

            string requiredPath = ReadRequiredVersion(cardVariant);
            // ReadRequiredVersion returns empty for every failure, and null when the file has
            // fewer than two lines, so this one check covers both.
            if (string.IsNullOrEmpty(requiredPath))
            {
                SetNowVersionList(string.Empty, string.Empty, "Error: Missing update file");
                return;
            }

            // This is the only call that enables export; the version column is empty here as in
            // every other call.
            SetNowVersionList(string.Empty, requiredPath, "Press and hold button to export update file", true);
        }

        public void ForceVersionListPush()
        {
            // Sends the same one-item list as UpdateVersion, but with no path and export disabled.
            SetNowVersionList(string.Empty, string.Empty, "Error: Connection lost");
        }

        #region Private Members

        private void SetNowVersionList(string version, string requiredPath, string progressString, bool exportEnabled = false)
        {
            VersionListValueEventArgs versionListEventArgs = new VersionListValueEventArgs(
                    new VersionData[] { new VersionData(DspDisplayName + " Local Dante Expander", version, requiredPath, progressString, exportEnabled, "Export") });
            SendToDisplays(versionListEventArgs);
        }

        protected override void Input(ValueEventArgs e) { }

        private string ReadRequiredVersion(ConsoleHardwareConfiguration.DspSoundCardHardwareVariant cardVariant)
        {
            // When update files are not accessible the method returns empty without logging, which
            // UpdateVersion reports as a missing update file.
            if (PRIRORA.TempestUtils.ProcessUtil.AccessUpdateFiles)
            {
                string fileName;
                if (!s_fileNameMap.TryGetValue(cardVariant, out fileName))
                {
                    s_severityTraceSource.TraceEvent(TraceEventType.Error, 0, DspDisplayName + " unsupported sound card hardware variant: " + cardVariant.ToDescription());
                    return string.Empty;
                }

                string path = System.IO.Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, DirectoryName, fileName);
                try
                {
                    using (StreamReader reader = new StreamReader(path))
                    {
                        // The first line is read and discarded; the second line is the path sent
                        // to displays, and ReadLine gives null if it is absent.
                        reader.ReadLine();//UpdateVersion
                        return reader.ReadLine();//RequiredPath
                    }
                }
                catch (Exception e)
                {
                    // Any failure to open or read, such as a missing file, is logged with the path
                    // and falls through to the empty return.
                    s_severityTraceSource.TraceEvent(TraceEventType.Error, 0, "ReadRequiredVersion: file '{0}' failed with '{1}'", path, e.Message);
                }
            }
            return string.Empty;
        }
        
        #endregion
    }
}
