using System;
using System.Diagnostics;
using System.Globalization;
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
    /// A wrapper around ethernet KVM card instances that manages firmware updating.
    /// </summary>
    internal sealed class KvmCardFirmwareUpdater
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("KvmCardFirmwareUpdater", SourceLevels.Information);
        /// <summary>
        /// Relative to the executable directory, resolved by Path.Combine.
        /// </summary>
        private const string FirmwareFileName = "KvmCardFirmware\\FirmwareD122.bin";
        /// <summary>
        /// The trailing space is part of the marker, so the version digits begin right after it.
        /// </summary>
        private const string VersionSearchString = "This is the software version ";
        private readonly KvmCardFirmwareVersionDataAssigner m_versionData;
        private readonly ushort m_requiredVersion;
        private ushort m_currentVersion;

        /// <summary>Returns the current firmware version installed on the card</summary>
        public ushort CurrentVersion
        {
            get { return m_currentVersion; }
            // Each assignment pushes a fresh status to the displays, even if the value is
            // unchanged; the update button is offered whenever current and required differ,
            // including when either is 0.
            set {
                m_currentVersion = value;
                if (m_currentVersion == m_requiredVersion)
                    m_versionData.SendVersionData(m_currentVersion, m_requiredVersion, "Up to date", false);
                else
                    m_versionData.SendVersionData(m_currentVersion, m_requiredVersion, "Press and hold button to start update", true);
            }
        }

        /// <summary>Returns the version of firmware that should be installed on the card</summary>
        public ushort RequiredVersion { get { return m_requiredVersion; } }

        /// <summary>Initializes a new instance of the <see cref="KvmCardFirmwareUpdater" /> class.</summary>
        internal KvmCardFirmwareUpdater()
        {
            // Read once at construction; a firmware file dropped in later is not seen until a new
            // updater is built.
            m_requiredVersion = ReadRequiredVersion();
            m_versionData = new KvmCardFirmwareVersionDataAssigner();
            // Only the constructor call is needed; the instance is not stored here.
            new KvmCardFirmwareUpdateAssigner(this);
        }

        /// <summary>
        /// Updates the firmware installed on the KVM card.
        /// </summary>
        /// <param name="firmwareFilename">The full pathname of the firmware file to load</param>
        /// <param name="progress">Receives the progress of the update</param>
        internal bool UpdateFirmware(string firmwareFilename, Action<bool, string, int> progress)
        {
            // Null or empty means use the bundled firmware file; the update button always passes
            // null.
            if(string.IsNullOrEmpty(firmwareFilename))
            {
                firmwareFilename = System.IO.Path.Combine(ProcessUtil.ExecutableDirectory, FirmwareFileName);
            }

            bool result = false;
            // Updates are possible only on a physical card; an emulated card or none logs an error
            // and returns false.
            PhysicalKvmCard kvmCard = Singleton<KvmCardManager>.Instance.GetKvmCard() as PhysicalKvmCard;
            if (kvmCard != null)
            {
                result = kvmCard.UnregisterSolution(firmwareFilename,progress);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "DoUpdateFirmware: No physical KVM card found.");
            }
            return result;
        }

        /// <summary>
        /// Read the firmware version number from the firmware update file.
        /// </summary>
        /// <returns>The firmware version number</returns>
        private static ushort ReadRequiredVersion()
        {
            // Path.Combine never returns an empty string for these inputs, so in practice failures
            // come from the read below.
            string fileName = Path.Combine(ProcessUtil.ExecutableDirectory, FirmwareFileName);
            if (string.IsNullOrEmpty(fileName))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "ReadRequiredVersion error: Failed to find firmware file name.");
                return 0;
            }
            byte[] bytes;
            try
            {
                bytes = File.ReadAllBytes(fileName);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "ReadRequiredVersion error: Failed to read firmware file: " + e.Message);
                return 0;
            }
            // A match at offset 0 is treated as not found, as is -1.
            int start = FindIndex(bytes, ToBytes(VersionSearchString));
            if (start <= 0)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "ReadRequiredVersion error: Could not find search string in firmware file");
                return 0;
            }
            // Takes the 16 bytes after the marker; this throws if the file ends sooner, and
            // nothing here catches it.
            string ver = Encoding.ASCII.GetString(bytes, start + VersionSearchString.Length, 16);
            // The version text ends at the first space, e.g. "1234 build" gives "1234"; no space
            // within 16 bytes, or a space first, fails.
            int len = ver.IndexOf((char)0x20);
            if (len <= 0)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "ReadRequiredVersion error: Could not find offset in firmware file");
                return 0;
            }
            ver = ver.Substring(0, len);
            ushort ver16;
            try
            {
                // Parsed with the current culture and cast to ushort, so "12.7" becomes 12; values
                // beyond the ushort range do not throw here.
                ver16 = (ushort)Convert.ToDouble(ver);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "ReadRequiredVersion error: " + e.Message);
                // 0 means "unknown" and makes SendVersionData show an empty required version.
                ver16 = 0;
            }
            return ver16;
        }

        /// <summary>
        /// Find the index in a byte string of a substring.
        /// </summary>
        /// <param name="source">The byte string containing a sub-string</param>
        /// <param name="search">The sub-string to find</param>
        /// <returns>Index of sub-string within source</returns>
        private static int FindIndex(byte[] source, byte[] search)
        {
            if (IsInvalidSearch(source, search))
            {
                return -1;
            }
            // Scans every offset; MatchesAt rejects offsets too close to the end.
            for (int index = 0; index < source.Length; index++)
            {
                if (MatchesAt(source, index, search))
                {
                    return index;
                }
            }

            return -1;
        }

        private static bool IsInvalidSearch(byte[] source, byte[] search)
        {
            // An empty or oversize search string makes FindIndex return -1 rather than match.
            if (source == null || search == null ||
                source.Length <= 0 || search.Length <= 0 ||
                search.Length > source.Length)
            {
                return true;
            }
            return false;
        }

        private static bool MatchesAt(byte[] source, int offset, byte[] search)
        {
            // Keeps the comparison loop from reading past the end of source.
            if (search.Length > source.Length - offset)
            {
                return false;
            }
            for (int index = 0; index < search.Length; index++)
            {
                if (source[offset + index] != search[index])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Convert string to byte array
        /// </summary>
        /// <param name="str">String to convert</param>
        /// <returns>Converted byte[]</returns>
        static byte[] ToBytes(string str)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            return encoding.GetBytes(str);
        }

        /// <summary>
        /// Represents KVM card firmware version data, consisting of the current version, target version and a message.
        /// </summary>
        private sealed class KvmCardFirmwareVersionDataAssigner : AssignerFunction
        {
            /// <summary>Initializes a new instance of the KvmCardFirmwareVersionDataAssigner class.</summary>
            internal KvmCardFirmwareVersionDataAssigner()
                : base("KvmCardFirmwareVersionData", AssignerRegularity.UpdateProgress, AssignerRegularityHelper.Min(AssignerRegularity.UpdateProgress), 0, DisplayAs.SubTableErrors, null, InputValidity.InputInvalid, OutputValidity.OutputOptional, DisplayUnits.Text, LedColourType.None, true)
            {
            }

            public void SendVersionData(ushort currentVersion, ushort requiredVersion, string message, bool canShowButton)
            {
                // A version of 0 is shown as blank rather than "0".
                string version = currentVersion == 0
                    ? string.Empty
                    : currentVersion.ToString(CultureInfo.InvariantCulture);
                string required = requiredVersion == 0
                    ? string.Empty
                    : requiredVersion.ToString(CultureInfo.InvariantCulture);
                VersionListValueEventArgs e = new VersionListValueEventArgs(
                    new VersionData[]
                    {
                        new VersionData("D122 KVM Card", version, required, message, canShowButton, "Update", 0, 0, 0, null)
                    });
                // Always a single entry, so the displays show one card row.
                SendToDisplays(e);
            }

            /// <summary>
            /// Handles incoming data, which in this case is unsupported.
            /// </summary>
            /// <param name="e"></param>
            protected override void Input(ValueEventArgs e)
            {
            }
        }

        /// <summary>
        /// Represents the form that launches the firmware update process 
        /// </summary>
        private sealed class KvmCardFirmwareUpdateAssigner : AssignerFunction
        {
            private readonly KvmCardFirmwareUpdater m_updater;
            /// <summary>Initializes a new instance of the KvmCardFirmwareUpdateAssigner class.</summary>
            public KvmCardFirmwareUpdateAssigner(KvmCardFirmwareUpdater updater)
                : base("KvmCardFirmwareUpdate", AssignerRegularity.UpdateProgress, AssignerRegularityHelper.Min(AssignerRegularity.UpdateProgress), 0, DisplayAs.ApplyUpdateCard, null, InputValidity.InputOptional, OutputValidity.OutputOptional, DisplayUnits.Text, LedColourType.None, true)
            {
                m_updater = updater;
            }

            /// <summary>
            /// Called by the card during an update; each report is traced and forwarded as a
            /// progress popup.
            /// </summary>
            private void OnProgress(bool inProgress, string message, int percent)
            {
                s_trace.TraceInformation("KvmCardFirmwareUpdate: in progress {0}, '{1}' ({2}%)", inProgress, message, percent);

                ValueEventArgs e = new ProgressPopupValueEventArgs(inProgress, message, percent);
                SendToDisplays(e);
            }

            /// <summary>
            /// Handles incoming updates.
            /// </summary>
            /// <param name="e">A <see cref="ValueEventArgs" /> instance containing the event data.</param>
            protected override void Input(ValueEventArgs e)
            {
                // Any input starts an update with the bundled file; the event contents and the
                // boolean result are ignored.
                m_updater.UpdateFirmware(null, OnProgress);
            }
        }

    }
}
