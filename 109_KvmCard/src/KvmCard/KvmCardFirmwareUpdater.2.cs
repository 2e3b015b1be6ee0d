using System;
using System.IO;
using System.Text;
using PRIRORA.AssignerLib;
using PRIRORA.KvmCard;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace KvmCard
{
    /// <summary>
    /// Class to manage firmware upgrade of the KVM card
    /// </summary>
    internal sealed class KvmCardFirmwareUpdater
    {
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("KvmCardFirmwareUpdater", System.Diagnostics.SourceLevels.Information);
        /// <summary>
        /// Relative to the executable directory; both the version check and a default update use
        /// this file.
        /// </summary>
        private const string FirmwareFilePath = @"KvmCardFirmware\FirmwareD122.bin";
        private const string VersionSearchString = "This is the software version ";
        private readonly FirmwareVersionFunction versionFunction;
        private readonly ushort requiredVersion;
        private ushort currentVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="KvmCardFirmwareUpdater" /> class.
        /// </summary>
        internal KvmCardFirmwareUpdater()
        {
            // Read once at construction; 0 means the file could not be read or parsed.
            requiredVersion = ReadRequiredVersion();
            versionFunction = new FirmwareVersionFunction();
            // Not stored here; the base constructor is relied on to register the function.
            new FirmwareUpdateFunction(this);
        }

        /// <summary>
        /// Gets or sets the software version of the card.
        /// </summary>
        public ushort CurrentVersion
        {
            get
            {
                return currentVersion;
            }
            set
            {
                currentVersion = value;
                // A required version of 0 (unreadable file) differs from any real card version, so
                // the update button shows.
                if (currentVersion == requiredVersion)
                {
                    versionFunction.SendVersion(currentVersion, requiredVersion, @"Up to date", false);
                }
                else
                {
                    versionFunction.SendVersion(currentVersion, requiredVersion, @"Press and hold button to start update", true);
                }
            }
        }

        /// <summary>
        /// Gets the currently recommended software version.
        /// </summary>
        public ushort RequiredVersion
        {
            get { return requiredVersion; }
        }

        /// <summary>
        /// Method to add the KVM card file (if present)
        /// Only one KVM card should exist so update must only be run once
        /// Call before registering other items
        /// </summary>
        /// <param name="filePath">Path to file containing new firmware data.</param>
        /// <param name="progressFunction">Function to call to update progress. The signature should be a string for description and an int for percentage.</param>
        /// <returns>True on success</returns>
        internal bool UpdateFirmware(string filePath, Action<bool, string, int> progressFunction)
        {
            // Null or empty falls back to the bundled firmware file, which is how the update
            // function calls this.
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = Path.Combine(ProcessUtil.ExecutableDirectory, FirmwareFilePath);
            }

            bool returnValue = false;

            // Cast os PhysicalKvmCard because type may be different for other support KVM types
            // i.e. D200 has a processor module instead of a KVM card
            var kvmCard = Singleton<KvmCardManager>.Instance.GetKvmCard() as PhysicalKvmCard;
            // Only a PhysicalKvmCard can take an update; any other card type or no card returns
            // false.
            if (kvmCard != null)
            {
                returnValue = kvmCard.AddTextFile(filePath, progressFunction);
            }
            else
            {
                Tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "DoUpdateFirmware: No physical KVM card found.");
            }

            return returnValue;
        }

        private static ushort ReadRequiredVersion()
        {
            string filePath = Path.Combine(ProcessUtil.ExecutableDirectory, FirmwareFilePath);
            if (string.IsNullOrEmpty(filePath))
            {
                Tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ReadRequiredVersion error: Failed to find firmware file name.");
                return 0;
            }

            byte[] programData;
            try
            {
               programData = File.ReadAllBytes(filePath);
            }
            catch (Exception e)
            {
                Tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ReadRequiredVersion error: Failed to read firmware file: " + e.Message);
                return 0; // error reading file
            }

            // Gives the offset of the start of the search string, or -1 if it is absent or the
            // data is too short.
            int offsetOfVersion = FindPattern(programData, GetAsciiBytes(VersionSearchString));

            // An offset of 0 is also rejected, so a file that begins with the search string counts
            // as not found.
            if (offsetOfVersion <= 0)
            {
                Tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ReadRequiredVersion error: Could not find search string in firmware file");
                return 0;
            }

            // Reads 16 bytes after the search string; GetString throws if fewer remain, and that
            // is not caught here.
            var versionString = Encoding.ASCII.GetString(programData, offsetOfVersion + VersionSearchString.Length, 16); // We'll never have a version string longer than 99.99, but allow for 6 figures just in case
            int v = versionString.IndexOf(' ');
            // The version must be followed by a space within the 16 bytes; an empty version (space
            // first) is rejected too.
            if (v <= 0)
            {
                Tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ReadRequiredVersion error: Could not find offset in firmware file");
                return 0;
            }

            versionString = versionString.Substring(0, v);
            ushort version;
            try
            {
                // Parsed as a decimal and truncated to ushort, so "12.7" becomes 12.
                version = (ushort)Convert.ToDouble(versionString, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                Tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ReadRequiredVersion error: " + e.Message);
                version = 0;
            }

            return version;
        }

        private static int FindPattern(byte[] data, byte[] pattern)
        {
            if (IsInvalidSearch(data, pattern))
            {
                return -1;
            }

            // Linear scan returning the first match; MatchesAt stops tries that would run past the
            // end.
            for (int i = 0; i < data.Length; i++)
            {
                if (MatchesAt(data, i, pattern))
                {
                    return i;
                }
            }

            return -1;
        }

        private static bool IsInvalidSearch(byte[] data, byte[] pattern)
        {
            // Empty or oversized patterns give -1 rather than a match at 0.
            return data == null
                    || pattern == null
                    || data.Length == 0
                    || pattern.Length == 0
                    || pattern.Length > data.Length;
        }

        private static bool MatchesAt(byte[] data, int offset, byte[] pattern)
        {
            if (pattern.Length > (data.Length - offset))
            {
                return false;
            }

            for (int i = 0; i < pattern.Length; i++)
            {
                if (data[offset + i] != pattern[i])
                {
                    return false;
                }
            }

            return true;
        }

        private static byte[] GetAsciiBytes(string text)
        {
            var encoding = new ASCIIEncoding();
            return encoding.GetBytes(text);
        }

        /// <summary>
        /// Class to expose assigner function for firmware version of KVM card
        /// Function id should match what is used in Assigner.xml
        /// </summary>
        private sealed class FirmwareVersionFunction : AssignerFunction
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="FirmwareVersionFunction"/> class.
            /// </summary>
            internal FirmwareVersionFunction() : base("KvmCardFirmwareVersionData", AssignerRegularity.Inputs, AssignerRegularityHelper.Min(AssignerRegularity.Inputs), 0, DisplayAs.Version, null, InputValidity.Min, OutputValidity.Max, DisplayUnits.Min, LedColourType.Min, true)
            {
            }

            /// <summary>
            /// Method to make version states available to the server.
            /// </summary>
            /// <param name="currentVersion">Firmware version the device has.</param>
            /// <param name="requiredVersion">Firmware version that the user needs update to.</param>
            /// <param name="text">The text to display.</param>
            /// <param name="showUpdateButton">Whether an update button should be displayed.</param>
            public void SendVersion(ushort currentVersion, ushort requiredVersion, string text, bool showUpdateButton)
            {
                // 0 means unknown, so it is shown as blank text rather than "0".
                var currentVersionText = currentVersion == 0 ? string.Empty : currentVersion.ToString(System.Globalization.CultureInfo.InvariantCulture);
                var requiredVersionText = requiredVersion == 0 ? string.Empty : requiredVersion.ToString(System.Globalization.CultureInfo.InvariantCulture);

                var versionArgs = new VersionListValueEventArgs(new[]
                {
                    new VersionData("D122 KVM Card", currentVersionText, requiredVersionText, text, showUpdateButton, "Update")
                });

                // Goes to displays only; Input ignores anything sent back.
                SendToDisplays(versionArgs);
            }

            /// <inheritdoc />
            protected override void Input(ValueEventArgs e)
            {
            }
        }

        /// <summary>
        /// Class to expose assigner function for firmware update on KVM card
        /// Function id should match what is used in Assigner.xml
        /// </summary>
        private sealed class FirmwareUpdateFunction : AssignerFunction
        {
            private readonly KvmCardFirmwareUpdater updater;

            /// <summary>
            /// Initializes a new instance of the <see cref="FirmwareUpdateFunction"/> class.
            /// </summary>
            /// <param name="firmwareUpdater">The KvmCardFirmwareUpdater instance.</param>
            public FirmwareUpdateFunction(KvmCardFirmwareUpdater firmwareUpdater) : base("KvmCardFirmwareUpdate", AssignerRegularity.Inputs, AssignerRegularityHelper.Min(AssignerRegularity.Inputs), 0, DisplayAs.PopupProgress, null, InputValidity.None, OutputValidity.Max, DisplayUnits.Min, LedColourType.Min, true)
            {
                updater = firmwareUpdater;
            }

            /// <summary>
            /// Method the update update progress.
            /// </summary>
            /// <param name="transferring">Whether transferring data or result of last use. Data transfer is slow/percentage is accurate.</param>
            /// <param name="text">The text to display.</param>
            /// <param name="percent">0..100 percent complete (only valid if transferring is true).</param>
            private void ReportProgress(bool transferring, string text, int percent)
            {
                Tracer.TraceInformation("KvmCardFirmwareUpdate: in progress {0}, '{1}' ({2}%)", transferring, text, percent);
                SendToDisplays(new ProgressPopupValueEventArgs(transferring, text, percent));
            }

            /// <inheritdoc />
            protected override void Input(ValueEventArgs e)
            {
                // Any input starts an update with the bundled file; the result is not checked, and
                // progress goes through ReportProgress.
                updater.UpdateFirmware(null, ReportProgress);
            }
        }
    }
}
