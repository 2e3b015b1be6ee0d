/*
 * Manages firmware updates for two internal 051 DSP cards, one USB-Blaster cable each. The
 * constructor loads the required version from a text file beside the executable and registers for
 * version reports from the DSP connections. Each report from the active connection updates both
 * cards' stored versions and their displays, which offer an update button when a version differs
 * from the required one. Pressing that button claims a shared in-progress flag and starts a
 * background thread. The thread enables that card's blaster, finds a cable with no devices,
 * flashes the firmware file, reports progress, and releases the blasters and the flag whatever the
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.AudioEngineLib.UsbBlaster;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
    /// <summary>
    /// This class manages the update of the firmware of the internal 051 DSP cards.
    /// Each 051 card has its own USB-Blaster cable from which the FW can be flashed. For each card there is one assigner that displays
    /// its firmware version and one that lets the user start the update.
    /// </summary>
    internal class Internal051CardFirmwareUpdater
    {
        /// <summary>
        /// The folder is resolved under the executable's directory, and both files are looked up in
        /// it: the version file at construction and the firmware file during each update.
        /// </summary>
        private const string FirmwareFolder = "Firmware051";
        private const string FirmwareFile = "Firmware051.cdf";
        private const string VersionFile = "Firmware051_version.txt";

        private readonly PRIRORA.AudioEngineLib.DspConnections dspConnections;

        /// <summary>
        /// The firmware version in the file on disk
        /// </summary>
        private readonly uint requiredVersion;

        /// <summary>
        /// The firmware version of both cards
        /// </summary>
        private readonly uint[] currentVersions = new uint[2];

        /// <summary>
        /// These assigners will display the firmware version of each card
        /// </summary>
        private readonly VersionDisplay[] versionDisplays = new VersionDisplay[2];

        /// <summary>
        /// These assigners will allow the user to invoke the update
        /// </summary>
        private readonly Internal051CardUpdateFunction[] updateActivators = new Internal051CardUpdateFunction[2];


        /// <summary>
        /// Shared by the outer class and both nested functions, so all update and version messages
        /// go to one trace source.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("Internal051CardFirmwareUpdater", SourceLevels.Information);

        /// <summary>
        /// The required version is read before the handler is registered, so any version report
        /// handled afterwards compares against the loaded value rather than the default zero.
        /// </summary>
        public Internal051CardFirmwareUpdater(DspConnections dspConnections)
        {
            this.dspConnections = dspConnections;
            this.versionDisplays[0] = new VersionDisplay(0);
            this.versionDisplays[1] = new VersionDisplay(1);
            this.updateActivators[0] = new Internal051CardUpdateFunction(0, this, this.dspConnections);
            this.updateActivators[1] = new Internal051CardUpdateFunction(1, this, this.dspConnections);
            this.requiredVersion = ReadRequiredVersion(Path.Combine(ProcessUtil.ExecutableDirectory, FirmwareFolder, VersionFile));
            this.dspConnections.RegisterHandler(FirmwareVersionReportCodes.Internal051CardFirmwareVersionData, this.OnVersionData);
        }

        /// <summary>
        /// Calls SetCardVersion() for both cards with no current version. 
        /// The Options are separate to facilitate updating one of the cards. 
        /// </summary>
        public void ResetVersions()
        {
            this.SetCardVersion(0, 0);
            this.SetCardVersion(1, 0);
        }

        /// <summary>
        /// Valid indexes are 0 and 1; any other index throws from the array access.
        /// </summary>
        public uint GetCurrentVersion(int card)
        {
            return this.currentVersions[card];
        }

        public uint RequiredVersion
        {
            get
            {
                return this.requiredVersion;
            }
        }

        /// <summary>
        /// Stores the current version of a card and shows it together with its update state
        /// </summary>
        private void SetCardVersion(int card, uint version)
        {
            this.currentVersions[card] = version;
            string name = string.Format("Internal 051 Card {0}", card + 1);
            if (this.currentVersions[card] == 0)
            {
                this.versionDisplays[card].ShowVersion("", this.currentVersions[card], this.requiredVersion, "Error: No current version", false);
                return;
            }
            if (this.requiredVersion == 0)
            {
                this.versionDisplays[card].ShowVersion(name, this.currentVersions[card], this.requiredVersion, "Error: Missing update file", false);
                return;
            }
            if (this.currentVersions[card] == this.requiredVersion)
            {
                this.versionDisplays[card].ShowVersion(name, this.currentVersions[card], this.requiredVersion, "Up to date", false);
                return;
            }
            this.versionDisplays[card].ShowVersion(name, this.currentVersions[card], this.requiredVersion, "Press and hold button to start update (refer to install notes)", true);
        }

        /// <summary>
        /// This is invoked when firmware version data arrives; data from the active connection updates the versions of both cards
        /// </summary>
        private void OnVersionData(RxMessage message)
        {
            // Reports from inactive connections are dropped, so the stored versions only ever
            // reflect the active DSP connection.
            if (!this.dspConnections.MessageSourceIsActiveConnection(message.ResolveMenuItem))
            {
                return;
            }
            // Card 0 must be read before card 1; each ReadUInt call yields the next card's
            // version in order.
            this.SetCardVersion(0, message.ReadUInt());
            this.SetCardVersion(1, message.ReadUInt());
        }

        /// <summary>
        /// Reads the required version from the second line of the version file
        /// </summary>
        private static uint ReadRequiredVersion(string path)
        {
            uint result = 0;
            if (PRIRORA.TempestUtils.ProcessUtil.AccessUpdateFiles)
            {
                try
                {
                    using (StreamReader reader = new StreamReader(path))
                    {
                        // The first line is skipped unread; only the second line is taken as the
                        // version.
                        reader.ReadLine();
                        string line = reader.ReadLine();
                        if (line != null)
                        {
                            result = uint.Parse(line);
                        }
                    }
                }
                catch (Exception exx)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "ReadRequiredVersion: file '" + path + "' failed with '" + exx.Message + "'");
                }
            }
            return result;
        }

        /// <summary>
        /// A display-only assigner for one card's version row. Its Input is empty, so user input
        /// has no effect.
        /// </summary>
        private class VersionDisplay : AssignerFunction
        {
            public VersionDisplay(int card)
                :
                base("Internal051CardFirmwareVersionData", AssignerRegularity.DisplayUpdateIndex1, 0, card, PRIRORA.NetworkTypes.DisplayAs.VersionListLedOrButtonValue, null, InputValidity.RequireLiveModel, OutputValidity.InputOutputValidityAny, PRIRORA.NetworkTypes.DisplayUnits.FirstUnitIndex, PRIRORA.NetworkTypes.LedColourType.Green, true)
            {
            }

            /// <summary>
            /// A required version of 0 is shown as an empty string. A current version of 0 sends an
            /// empty version list, so the name, status and update flag are not shown at all in that
            /// case.
            /// </summary>
            internal void ShowVersion(string name, uint currentVersion, uint requiredVersion, string status, bool updateAvailable)
            {
                string text = requiredVersion.ToString(CultureInfo.InvariantCulture);
                if (requiredVersion == 0)
                {
                    text = "";
                }
                VersionListValueEventArgs eventArgs;
                string text2 = currentVersion.ToString(CultureInfo.InvariantCulture);
                if (currentVersion > 0)
                {
                    eventArgs = new VersionListValueEventArgs(new VersionData[]
                    {
                        new VersionData(name, text2, text, status, updateAvailable,
                            "Update", 0, 0, 0, null)
                    });
                }
                else
                {
                    eventArgs = new VersionListValueEventArgs();
                }
                base.SendToDisplays(eventArgs);
            }

            protected override void Input(ValueEventArgs e)
            {
            }
        }

        /// <summary>
        /// A momentary-action assigner for one card. It holds the updater for version lookups and
        /// the connections for switching blasters on the active connection.
        /// </summary>
        private class Internal051CardUpdateFunction : AssignerFunction
        {
            private readonly Internal051CardFirmwareUpdater updater;
            private readonly int cardIndex;
            private readonly DspConnections dspConnections;

            public Internal051CardUpdateFunction(int card, Internal051CardFirmwareUpdater updater, DspConnections dspConnections)
                :
                base("Internal051CardFirmwareUpdate", AssignerRegularity.DisplayUpdateIndex1, 0, card, PRIRORA.NetworkTypes.DisplayAs.VersionListLedOrButtonAction, null, InputValidity.RequireMomentaryAction, OutputValidity.InputOutputValidityAny, PRIRORA.NetworkTypes.DisplayUnits.FirstUnitIndex, PRIRORA.NetworkTypes.LedColourType.Green, true)
            {
                this.updater = updater;
                this.cardIndex = card;
                this.dspConnections = dspConnections;
            }

            /// <summary>
            /// Runs on the assigner's input path and returns at once. The flash itself runs on the
            /// new thread.
            /// </summary>
            protected override void Input(ValueEventArgs e)
            {
                trace.TraceEvent(TraceEventType.Information, 0, string.Format("User requested internal 051 card {0} firmware update.", this.cardIndex));
                // The flag is a static field shared by both cards. Atomically changing it from 0
                // to 1 lets only one update run at a time, and a second press on either card is
                // ignored until RunUpdate's finally block sets it back to 0.
                if (Interlocked.CompareExchange(ref UpdateInProgressFlag.captionSet, 1, 0) != 0)
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "Ignoring request as another update is in progress.");

                    return;
                }
                // A background thread, so an update still running does not keep the process alive
                // at shutdown.
                Thread thread = new Thread(RunUpdate)
                {
                    IsBackground = true,
                    Name = string.Format("Internal 051 Card {0} Firmware Update", this.cardIndex)
                };
                thread.Start();
                ThreadManager.Add(thread);
            }

            /// <summary>
            /// Progress goes 0, then 50, then 100 on success. Every failure path ends at 0 with
            /// show set to false, which closes the popup with a final message.
            /// </summary>
            private void RunUpdate(object state)
            {
                try
                {
                    ThreadManager.Add((string)null);
                    this.ShowProgress(true, string.Format("Starting firmware update of internal 051 card {0}", this.cardIndex + 1), 0);
                    // Only the blaster for this card is switched on (card 0 gives true,false; card
                    // 1 gives false,true), and the finally block switches both off again.
                    UsbBlasterDriver.SetInternalBlacklightBlasters(this.dspConnections.ActiveConnection, this.cardIndex == 0, this.cardIndex == 1);
                    // Waits 4 seconds after switching before cable detection, which adds a further
                    // 5 seconds of its own.
                    Thread.Sleep(4000);
                    string cableName = DetermineCableName();
                    // The current version is only logged here; the flash runs whatever its value
                    // is.
                    uint num = this.updater.GetCurrentVersion(this.cardIndex);
                    trace.TraceEvent(TraceEventType.Information, 0, string.Format("Writing new internal 051 card firmware to card={0}: current version={1}, required version={2}", this.cardIndex, num, this.updater.RequiredVersion));
                    this.ShowProgress(true, string.Format("Updating firmware of internal 051 card {0}", this.cardIndex + 1), 50);

                    // A false return means the programmer reported an error, which is kept apart
                    // from the exceptions below.
                    if (UsbBlasterDriver.UpdateFirmware(cableName, Path.Combine(ProcessUtil.ExecutableDirectory, Internal051CardFirmwareUpdater.FirmwareFolder, Internal051CardFirmwareUpdater.FirmwareFile)))
                    {
                        trace.TraceEvent(TraceEventType.Information, 0, string.Format("Update of internal 051 card {0} firmware finished.", this.cardIndex));
                        this.ShowProgress(false, string.Format("Firmware update of internal 051 card {0} finished", this.cardIndex + 1), 100);
                    }
                    else
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, string.Format("Update of internal 051 card {0} firmware failed.", this.cardIndex));
                        this.ShowProgress(false, string.Format("Firmware update of internal 051 card {0} failed - programming error", this.cardIndex + 1), 0);
                    }
                }
                catch (CableException ex)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, string.Format("Update of internal 051 card {0} firmware failed with: {1}", this.cardIndex, ex.Message));
                    this.ShowProgress(false, string.Format("Firmware update of internal 051 card {0} failed - cable not found", this.cardIndex + 1), 0);
                }
                catch (Exception ex2)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, string.Format("Update of internal 051 card {0} firmware failed with: {1}", this.cardIndex, ex2.Message));
                    this.ShowProgress(false, string.Format("Firmware update of internal 051 card {0} failed", this.cardIndex + 1), 0);
                }
                finally
                {
                    UsbBlasterDriver.SetInternalBlacklightBlasters(this.dspConnections.ActiveConnection, false, false);
                    Interlocked.Decrement(ref UpdateInProgressFlag.captionSet);
                }
            }

            /// <summary>
            /// The fourth argument is always passed as a null nullable bool.
            /// </summary>
            private void ShowProgress(bool show, string message, int percent)
            {
                base.SendToDisplays(new ProgressPopupValueEventArgs(show, message, percent, default(bool?)));
            }

            /// <summary>
            /// Picks the cable whose device list is empty. For example, with A:[dev], B:[] and
            /// C:[], it returns C, the last empty entry in the dictionary's enumeration. It throws
            /// CableException when the info cannot be read or no cable has zero devices.
            /// </summary>
            private static string DetermineCableName()
            {
                Dictionary<string, List<string>> dictionary;
                Thread.Sleep(5000);
                if (!UsbBlasterDriver.ReadUsbBlasterInfo(out dictionary))
                {
                    throw new CableException("Could not read USB Blaster info.");
                }
                // The whole cable and device list is traced at Verbose level before selection, so
                // a failed match can be diagnosed from the log.
                trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("DetermineCableName Read {0} devices:", dictionary.Count));
                List<KeyValuePair<string, List<string>>> list;
                foreach (KeyValuePair<string, List<string>> keyValuePair in dictionary)
                {
                    trace.TraceEvent(TraceEventType.Verbose, 0, string.Format(" Cable {0} has {1} devices:", keyValuePair.Key, keyValuePair.Value.Count));
                    foreach (string text in keyValuePair.Value)
                    {
                        trace.TraceEvent(TraceEventType.Verbose, 0, "  Device: " + text);
                    }
                }
                list = dictionary.Where(cable => cable.Value.Count == 0).ToList<KeyValuePair<string, List<string>>>();
                if (list.Count > 0)
                {
                    return list.Last<KeyValuePair<string, List<string>>>().Key;
                }
                throw new CableException("Found 0 cables with no devices.");
            }
        }
    }
}
