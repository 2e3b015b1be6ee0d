/*
 * Tracks the firmware version of one 051 card slot, lower or upper, on one Blacklight port and
 * publishes it for display. The owning connector passes each device status to SetDeviceType. That
 * method picks the firmware file and required version for a single or twin device, then calls
 * UpdateVersionData with the version the slot reports. UpdateVersionData chooses the status text
 * and whether an update is offered, and hands the row to the version data function. The update
 * function built here reads FullFilePath, CurrentVersion and RequiredVersion when the user asks
 * for an update, so those values come from the last status received.
 */
using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace AudioEngine
{
    internal class External051Card
    {
        public External051Card(int blacklightPortIndex, External051CardConnector.CardPosition cardIndex)
        {
            BlacklightPortIndex = blacklightPortIndex;
            CardIndex = cardIndex;

            new External051CardUpdateFunction(this);
            // The version data function must be assigned before ResetCurrentVersion below, because
            // that method calls through it; swapping the lines would throw a
            // NullReferenceException.
            versionData = new External051CardVersionDataFunction(this);

            ResetCurrentVersion();
        }

        public string FullFilePath { get; private set; }
        public uint CurrentVersion { get; private set; }
        public uint RequiredVersion { get; private set; }
        public int BlacklightPortIndex { get; }

        public External051CardConnector.CardPosition CardIndex { get; }

        /// <summary>
        /// A required version of 0 is what the controller's reader returns when the version file
        /// could not be read, so no update is offered. Otherwise an update is offered only when the
        /// versions differ, e.g. current 12 against required 14 offers one and 14 against 14 does
        /// not.
        /// </summary>
        public void UpdateVersionData(string path, uint currentVersion, uint requiredVersion)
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
                    versionData.SendVersionData(path, CurrentVersion, requiredVersion, "Up to date", false);
                }
                else
                {
                    versionData.SendVersionData(path, CurrentVersion, requiredVersion,
                        "Press and hold button to start update (refer to install notes)", true);
                }
            }
        }

        internal void ResetCurrentVersion()
        {
            versionData.ResetCurrentVersion();
        }

        /// <summary>
        /// NoDevice and unhandled device types clear the displayed entry but leave FullFilePath and
        /// RequiredVersion as set by the previous status.
        /// </summary>
        public void SetDeviceType(BlacklightDeviceStatus bl)
        {
            switch (bl.DeviceType)
            {
                case BlacklightDeviceType.NoDevice:
                    ResetCurrentVersion();
                    break;

                case BlacklightDeviceType.Single:
                    FullFilePath = Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, External051CardFirmwareController.UPDATE_FOLDER_NAME_051, External051CardFirmwareController.FILE_NAME_051);
                    RequiredVersion = External051CardFirmwareController.RequiredVersion051;

                    // A single device has just one 051 card, read from LowerVer, so the upper
                    // slot's entry is cleared.
                    switch (CardIndex)
                    {
                        case External051CardConnector.CardPosition.Lower:
                            UpdateVersionData(string.Format("BLII/MADI Concentrator 051 Card {0}", BlacklightPortIndex),
                                bl.LowerVer, RequiredVersion);
                            break;
                        case External051CardConnector.CardPosition.Upper:
                            ResetCurrentVersion();
                            break;
                    }
                    break;

                case BlacklightDeviceType.Twin:
                    FullFilePath = Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, External051CardFirmwareController.UPDATE_FOLDER_NAME_051_TWIN, External051CardFirmwareController.FILE_NAME_051_TWIN);
                    RequiredVersion = External051CardFirmwareController.RequiredVersion051Twin;

                    // A twin device reports both cards: on port 3 the rows are named "...Card 3a"
                    // from LowerVer and "...Card 3b" from UpperVer.
                    switch (CardIndex)
                    {
                        case External051CardConnector.CardPosition.Lower:
                            UpdateVersionData(string.Format("BLII/MADI Concentrator 051 Card {0}a", BlacklightPortIndex),
                                bl.LowerVer, RequiredVersion);
                            break;

                        case External051CardConnector.CardPosition.Upper:
                            UpdateVersionData(string.Format("BLII/MADI Concentrator 051 Card {0}b", BlacklightPortIndex),
                                bl.UpperVer, RequiredVersion);
                            break;
                    }
                    break;

                default:
                    TraceSource.TraceEvent(TraceEventType.Information, 0, string.Format("SetDeviceType - ResetCurrentVersion as we don't handle {0}", bl.DeviceType));
                    ResetCurrentVersion();
                    break;
            }
        }

        static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("External051Card");
        readonly External051CardVersionDataFunction versionData;
    }
}
