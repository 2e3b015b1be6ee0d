/*
 * Reports the firmware version of the 151 card on each Blacklight port. The controller reads the
 * required version once from the update folder, creates one card per port and subscribes to device
 * status changes. Each change is routed by port index to that card's SetDeviceType. For device
 * types that carry a 151 card, the card derives its version from LowerVer, builds a display name
 * from the device type and port, and publishes a version row through its version data function;
 * other types clear the row or leave it. The export function also uses the file name constants
 * here.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
    internal class External151Card
    {
        public External151Card(int blacklightPortIndex)
        {
            BlacklightPortIndex = blacklightPortIndex;

            // This is assigned before ResetCurrentVersion at the end of the constructor, because
            // that method calls through it.
            versionData = new External151CardVersionDataFunction(this);
            new External151CardUpdateFunction(this);

            ResetCurrentVersion();
        }

        public uint CurrentVersion { get; private set; }

        public int BlacklightPortIndex { get; }

        /// <summary>
        /// Unlike the 051 card, updateAvailable is true both when the versions match and when they
        /// differ. It is false only when the required version is 0, which the controller returns
        /// when the version file could not be read.
        /// </summary>
        public void VersionReceived(string path, uint currentVersion, uint requiredVersion)
        {
            CurrentVersion = currentVersion;

            if (requiredVersion == 0)
            {
                versionData.SendVersionData(path, CurrentVersion, requiredVersion, "Error: Missing update file", false);
            }
            else
            {
                if (CurrentVersion == requiredVersion)
                {
                    versionData.SendVersionData(path, CurrentVersion, requiredVersion, "Up to date", true);
                }
                else
                {
                    versionData.SendVersionData(path, CurrentVersion, requiredVersion, "Update required (refer to install notes)", true);
                }
            }
        }

        internal void ResetCurrentVersion()
        {
            versionData.ResetCurrentVersion();
        }

        /// <summary>
        /// NoDevice, Single and Twin clear the row. Types that fall to the default branch leave
        /// whatever was last shown.
        /// </summary>
        public void SetDeviceType(BlacklightDeviceStatus bl)
        {
            switch (bl.DeviceType)
            {
            case BlacklightDeviceType.NoDevice:
                ResetCurrentVersion();
                break;
            case BlacklightDeviceType.Single:
                TraceSource.TraceEvent(TraceEventType.Information, 0, "SetDeviceType - ResetCurrentVersion as we do not handle"
                                                                       +  " BlacklightDeviceType.Single");
                ResetCurrentVersion();
                break;
            case BlacklightDeviceType.Twin:
                TraceSource.TraceEvent(TraceEventType.Information, 0, "SetDeviceType - ResetCurrentVersion as we do not handle"
                                                                       + " BlacklightDeviceType.Twin");
                ResetCurrentVersion();
                break;
            case BlacklightDeviceType.BlademasterVideoSlave:
            case BlacklightDeviceType.BlademasterVideoMaster:
            case BlacklightDeviceType.UltritaMK3:
            case BlacklightDeviceType.Sapphire:
            case BlacklightDeviceType.TonoscoteMk5:
            case BlacklightDeviceType.UltritaMk4:
                // This is unsigned subtraction: a LowerVer of 0x8005 gives version 5.
                uint version = bl.LowerVer - 0x8000;
                StringBuilder path = new StringBuilder();

                // The row name is the card name followed by the port's regular name, so the two
                // appends must stay in this order.
                AppendCardName(bl.DeviceType, path);
                path.Append(AssignerRegularityHelper.ToRegular(AssignerRegularity.BlacklightPort, BlacklightPortIndex));

                VersionReceived(path.ToString(), version, External151CardFirmwareController.RequiredVersion);
                break;

            default:
                break;
            }
        }

        /// <summary>
        /// Each named case returns after appending, so the trailing append runs only for the other
        /// device types (UltritaMK3, Sapphire, TonoscoteMk5, UltritaMk4) or a null type.
        /// </summary>
        static void AppendCardName(BlacklightDeviceType? deviceType, StringBuilder path)
        {
            PriroraAssert.Assert(deviceType != null);
            // we know it isn't null because the switch is over things which are
            if (deviceType != null)
            {
                switch (deviceType.Value)
                {
                //deviceType = 8 (BlademasterVideoSlave)
                case BlacklightDeviceType.BlademasterVideoSlave:
                    path.Append("BLII Bridge 151 Card ");
                    return;
                //deviceType = 9 (BlademasterVideoMaster)
                case BlacklightDeviceType.BlademasterVideoMaster:
                    path.Append("X-Light Bridge 151 Card ");
                    return;
                }
            }
            path.Append("Dante HC 151 Card ");
        }

        static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("External151Card");
        readonly External151CardVersionDataFunction versionData;
    }

    /// <summary>
    /// Reads the required 151 version once and routes device status changes to one External151Card
    /// per connector.
    /// </summary>
    internal class External151CardFirmwareController
    {
        /// <summary>
        /// The required version is read before the cards exist and before the event is subscribed,
        /// so every status a card receives is compared against the value from the file.
        /// </summary>
        public External151CardFirmwareController(BlacklightStatusPushHandler streams)
        {
            RequiredVersion = ReadRequiredVersion();
            int numCards = AssignerRegularityHelper.NumRegulars(AssignerRegularity.BlacklightPort);
            m_cards = new External151Card[numCards];
            for (int cardIdx = 0; cardIdx < numCards; ++cardIdx)
            {
                m_cards[cardIdx] = new External151Card(cardIdx);
            }

            streams.BlacklightDeviceStatusChanged += CardChanged;
        }

        /// <summary>
        /// This is static so each External151Card can read it without a reference to the
        /// controller. It stays 0 when the version file could not be read.
        /// </summary>
        public static uint RequiredVersion { get; private set; }

        void CardChanged(object sender, BlacklightDeviceStatusEventArgs e)
        {
            BlacklightDeviceStatus bl = e.BlacklightDeviceStatus;
            int ind = bl.BlacklightPortIndex;

            // A port index at or above the card count is traced as an error and the status is
            // dropped.
            if (ind < m_cards.Length)
            {
                m_cards[ind].SetDeviceType(bl);
            }
            else
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "External151CardFirmwareController - blacklight card index {0} out of range", ind);
            }
        }

        /// <summary>
        /// Returns the number on the second line of the version file; e.g. a second line of 1234
        /// gives 1234. It returns 0 when update files are not accessible, the file has fewer than
        /// two lines, or opening or parsing fails; uint.Parse throws on text, negatives or
        /// overflow, and the catch sets the result back to 0.
        /// </summary>
        static uint ReadRequiredVersion()
        {
            uint version = 0;
            if (PRIRORA.TempestUtils.ProcessUtil.AccessUpdateFiles)
            {
                string versionPath = Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, UPDATE_FOLDER_NAME_151, VERSION_FILE_NAME_151);
                try
                {
                    using (StreamReader file = new StreamReader(versionPath))
                    {
                        file.ReadLine(); // skip the first line
                        string line = file.ReadLine();
                        if (line != null)
                        {
                            version = uint.Parse(line);
                        }
                    }
                }
                catch (Exception ex)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, "ReadRequiredVersion: file '{0}' failed with '{1}'", versionPath, ex.Message);
                    version = 0;
                }
            }
            return version;
        }

        internal void ResetCurrentVersions()
        {
            foreach (External151Card card in m_cards)
            {
                card.ResetCurrentVersion();
            }
        }

        /// <summary>
        /// These are folder and file names under the executable directory; the export function
        /// copies the POF, version and Dante files named below.
        /// </summary>
        public const string UPDATE_FOLDER_NAME_151 = "Firmware151";

        public const string VERSION_FILE_NAME_151 = "Firmware151_version.txt";

        public const string POF_FILE_NAME_151 = "Firmware151.pof";
        public const string DNT_VERSION_FILE_NAME_BLII_BRIDGE_151 = "DanteSoftware151_Live_BLIIBridge_version.txt";
        public const string DNT_FILE_NAME_BLII_BRIDGE_151 = "DanteSoftware151_Live_BLIIBridge.dnt";
        public const string DNT_VERSION_FILE_NAME_XL_BRIDGE_151 = "DanteSoftware151_Live_XLightBridge_version.txt";
        public const string DNT_FILE_NAME_XL_BRIDGE_151 = "DanteSoftware151_Live_XLightBridge.dnt";
        public const string DNT_VERSION_FILE_NAME_NSRC_151 = "DanteSoftware151_SysT_NonSRC_version.txt";
        public const string DNT_FILE_NAME_NSRC_151 = "DanteSoftware151_SysT_NonSRC.dnt";
        public const string DNT_VERSION_FILE_NAME_SRC_151 = "DanteSoftware151_SysT_SRC_version.txt";
        public const string DNT_FILE_NAME_SRC_151 = "DanteSoftware151_SysT_SRC.dnt";

        readonly External151Card[] m_cards;

        static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("External151CardFirmwareController", SourceLevels.Verbose);
    }
}
