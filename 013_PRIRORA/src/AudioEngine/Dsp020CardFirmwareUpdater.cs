/*
 * Updates the firmware of a 020-family DSP sound card from the console displays. It reports the
 * card's current and required firmware versions, and on a button press it programs the card over a
 * USB Blaster cable. Initialise stores the hardware variant and current version, reads the
 * required version from a variant-specific text file under the executable's MadiMaxFirmware
 * folder, and pushes one status row through the version-data function. Refresh puts everything
 * back to a disconnected state. A press copies the variant and both versions into a snapshot,
 * takes the shared in-progress flag and starts a background thread. That thread finds a cable
 * carrying the expected devices, writes the variant's programmer file, reports through a progress
 * popup, and releases the flag when it finishes or stops early.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.AudioEngineLib.UsbBlaster;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform;
using ConsoleHardwareConfiguration = PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
    /// <summary>
    /// Sealed subclass of DspSoundCardFirmwareUpdater. HardwareVariant and CurrentVersion come from
    /// the base type, while RequiredVersion is kept here in previousLog.
    /// </summary>
    internal sealed class Dsp020CardFirmwareUpdater : DspSoundCardFirmwareUpdater
    {
        /// <summary>
        /// Verbose trace source shared by every instance, the nested functions and the update
        /// thread.
        /// </summary>
        private static readonly SeverityTraceSource log = new SeverityTraceSource("Dsp020CardFirmwareUpdater", SourceLevels.Verbose);

        /// <summary>
        /// Name of the folder under the executable directory that holds both the version text files
        /// and the programmer files.
        /// </summary>
        private const string materialKey = "MadiMaxFirmware";

        /// <summary>
        /// Maps each 020 variant to the programmer file passed to UsbBlasterDriver.UpdateFirmware.
        /// D020X1 and D020X3 share one file. A variant missing here makes RunUpdate stop with
        /// 'unknown programmer file'.
        /// </summary>
        private static readonly Dictionary<ConsoleHardwareConfiguration.DspSoundCardHardwareVariant, string> programmerFileName = new Dictionary<ConsoleHardwareConfiguration.DspSoundCardHardwareVariant, string>
                                                                                                                                  {
                                                                                                                                      { ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.Mezz020, "MADIMax.cdf" },
                                                                                                                                      { ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.D020X1, "MADIMax_5CGXFC9E7F31C8N.cdf" },
                                                                                                                                      { ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.D020X3, "MADIMax_5CGXFC9E7F31C8N.cdf" }
                                                                                                                                  };

        /// <summary>
        /// Maps each variant to the text file whose second line holds the required version. A
        /// variant missing here makes ReadRequiredVersion log an error and return 0.
        /// </summary>
        private static readonly Dictionary<ConsoleHardwareConfiguration.DspSoundCardHardwareVariant, string> versionListFileName = new Dictionary<ConsoleHardwareConfiguration.DspSoundCardHardwareVariant, string>
                                                                                                                                    {
                                                                                                                                        { ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.Mezz020, "MADIMax_version.txt" },
                                                                                                                                        { ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.D020X1, "MADIMax_version_5CGXFC9E7F31C8N.txt" },
                                                                                                                                        { ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.D020X3, "MADIMax_version_5CGXFC9E7F31C8N.txt" }
                                                                                                                                    };

        /// <summary>
        /// For each variant, alternative sets of device names that one cable must report. A cable
        /// qualifies when it lists every name in any one set. Mezz020 has two sets, so a cable
        /// reporting EP4CGX50 and 5M1270Z/EPM1270 fails the first set and matches the second. Names
        /// are compared as whole strings by List.Contains.
        /// </summary>
        private static readonly Dictionary<ConsoleHardwareConfiguration.DspSoundCardHardwareVariant, List<string[]>> deviceTypesToFind = new Dictionary<ConsoleHardwareConfiguration.DspSoundCardHardwareVariant, List<string[]>>
                                                                                                                                           {
                                                                                                                                               {
                                                                                                                                                   ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.Mezz020, new List<string[]>
                                                                                                                                                                                                                    {
                                                                                                                                                                                                                        new[] { "EP4CGX75", "5M1270Z/EPM1270" },
                                                                                                                                                                                                                        new[] { "EP4CGX50", "5M1270Z/EPM1270" }
                                                                                                                                                                                                                    }
                                                                                                                                               },
                                                                                                                                               {
                                                                                                                                                   ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.D020X1, new List<string[]>
                                                                                                                                                                                                                     {
                                                                                                                                                                                                                         new[] { "5CGTFD9(A5|C5|D5|E5)/..", "5M1270Z/EPM1270" }
                                                                                                                                                                                                                     }
                                                                                                                                               },
                                                                                                                                               {
                                                                                                                                                   ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.D020X3, new List<string[]>
                                                                                                                                                                                                                     {
                                                                                                                                                                                                                         new[] { "5CGTFD9(A5|C5|D5|E5)/..", "5M1270Z/EPM1270" }
                                                                                                                                                                                                                     }
                                                                                                                                               }
                                                                                                                                           };

        /// <summary>
        /// Backing store for RequiredVersion. The value 0 means no usable required version, and
        /// RunUpdate refuses it.
        /// </summary>
        private uint previousLog;

        /// <summary>
        /// Display-only function that shows the single version row for this card.
        /// </summary>
        private readonly Dsp020CardVersionDataFunction generatorCollection;
        /// <summary>
        /// Push-button function whose Input starts an update on a background thread.
        /// </summary>
        private readonly Dsp020CardUpdateFunction optionsDisposed;

        /// <summary>
        /// Display name used as the row label prefix and in log and progress text.
        /// </summary>
        private readonly string namesToken;
        /// <summary>
        /// captionSet prefixes the names of both assigner functions, and urlInitialized becomes the
        /// display name.
        /// </summary>
        public Dsp020CardFirmwareUpdater(string captionSet, string urlInitialized)
        {
            namesToken = urlInitialized;

            // The display name, variant and versions must be set before the first SendVersionData
            // call below, because the row label is built from DspDisplayName and HardwareVariant
            // at send time.
            HardwareVariant = ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.Mezz020;

            CurrentVersion = 0;
            RequiredVersion = 0;

            generatorCollection = new Dsp020CardVersionDataFunction(captionSet, this);
            // Show a disconnected state straight away so the display has a value before
            // Initialise is first called.
            generatorCollection.SendVersionData(string.Empty, string.Empty, "Error: Not connected", false);

            optionsDisposed = new Dsp020CardUpdateFunction(captionSet, this);
        }

        /// <summary>
        /// Private, so it is written only by the constructor, Initialise and Refresh, and read by
        /// Initialise and by the snapshot taken in Dsp020CardUpdateFunction.Input.
        /// </summary>
        private uint RequiredVersion
        {
            get { return previousLog; }
            set { previousLog = value; }
        }

        private string DspDisplayName
        {
            get { return namesToken; }
        }

        /// <summary>
        /// Called with the card's variant and its reported firmware version. The checks run in
        /// order (unsupported variant, no required version, missing current version) and exactly
        /// one status row is sent. Only a known current version that differs from the required one
        /// enables the Update button.
        /// </summary>
        internal override void Initialise(ConsoleHardwareConfiguration.DspSoundCardHardwareVariant captionSet, uint urlInitialized)
        {
            HardwareVariant = captionSet;
            CurrentVersion = urlInitialized;
            RequiredVersion = 0;

            // CurrentVersion is already stored even for an unsupported variant, but
            // RequiredVersion stays 0, so a later button press would still be refused in
            // RunUpdate.
            if (!ConsoleHardwareConfiguration.DspSoundCardHardwareVariantHelpers.Is020HardwareVariant(captionSet))
            {
                log.TraceEvent(TraceEventType.Error, 0, DspDisplayName + " unsupported sound card hardware variant: " + HardwareVariant.ToDescription());
                generatorCollection.SendVersionData(string.Empty, string.Empty, "Error: No current version", false);
                return;
            }

            // A required version of 0 covers every failure in ReadRequiredVersion: update files not
            // accessible, unknown variant, unreadable file or missing line.
            RequiredVersion = ReadRequiredVersion();

            // This check comes before the current-version check, so a missing update file wins in
            // the status text over a missing current version.
            if (RequiredVersion == 0)
            {
                generatorCollection.SendVersionData(string.Empty, string.Empty, "Error: Missing update file", false);
                return;
            }

            // Both 0 and 1 are treated as no version reported by the card.
            if ((CurrentVersion == 0) || (CurrentVersion == 1))
            {
                log.TraceEvent(TraceEventType.Error, 0, DspDisplayName + " 020 card firmware current version is missing: " + CurrentVersion);
                generatorCollection.SendVersionData(string.Empty, string.Empty, "Error: No current version", false);
                return;
            }

            // Invariant culture keeps the displayed numbers independent of the machine's culture
            // settings.
            string currentVersionString = CurrentVersion.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string requiredVersionString = RequiredVersion.ToString(System.Globalization.CultureInfo.InvariantCulture);

            // Only an exact match counts as up to date. A current version above the required one,
            // for example 9 against 7, still falls through and is offered as an update.
            if (CurrentVersion == RequiredVersion)
            {
                generatorCollection.SendVersionData(currentVersionString, requiredVersionString, "Up to date", false);
                return;
            }

            // The only call in Initialise that passes true for updateAvailable.
            generatorCollection.SendVersionData(currentVersionString, requiredVersionString, "Press and hold button to start update (refer to install notes)", true);
        }

        /// <summary>
        /// Connection lost: go back to the default variant and zero both versions, so a later
        /// button press is refused by the version check in RunUpdate.
        /// </summary>
        internal override void Refresh()
        {
            HardwareVariant = ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.Mezz020;
            CurrentVersion = 0;
            RequiredVersion = 0;
            generatorCollection.SendVersionData(string.Empty, string.Empty, "Error: Connection lost", false);
        }

        
        /// <summary>
        /// Reads the version file for the current HardwareVariant: the first line is skipped and
        /// the second is parsed as the required version. A file with fewer than two lines returns 0
        /// without logging. A missing or unreadable file, or text that uint.Parse rejects such as
        /// '-3' or '7a', is logged and returns 0. A second line of '0' also yields 0.
        /// </summary>
        private uint ReadRequiredVersion()
        {
            // When AccessUpdateFiles is false, no file is opened and nothing is logged.
            if (!PRIRORA.TempestUtils.ProcessUtil.AccessUpdateFiles)
                return 0;

            string versionFileName;
            if (!versionListFileName.TryGetValue(HardwareVariant, out versionFileName))
            {
                log.TraceEvent(TraceEventType.Error, 0, DspDisplayName + " unsupported sound card hardware variant: " + HardwareVariant.ToDescription());
                return 0;
            }

            // Path is the executable directory, then MadiMaxFirmware, then the variant's version
            // file name.
            var updateFileName = Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, materialKey, versionFileName);

            try
            {
                using (var reader = new StreamReader(updateFileName))
                {
                    reader.ReadLine(); // skip current version

                    // ReadLine returns null at end of file, which happens when the file has only
                    // one line.
                    var requiredVersionString = reader.ReadLine();
                    // uint.Parse uses the current culture and throws on blank, negative or
                    // out-of-range text; the catch below handles that.
                    if (requiredVersionString != null)
                        return uint.Parse(requiredVersionString);
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged and the exception is swallowed, so
                // Initialise sees 0.
                log.TraceEvent(TraceEventType.Error, 0, "ReadRequiredVersions: file '{0}' failed with '{1}'", updateFileName, e.Message);
            }

            return 0;
        }

        /// <summary>
        /// Display-only assigner function named captionSet followed by 'Dsp020CardVersionData'.
        /// </summary>
        private sealed class Dsp020CardVersionDataFunction : AssignerFunction
        {
            private readonly Dsp020CardFirmwareUpdater variableSet;
            public Dsp020CardVersionDataFunction(string captionSet, Dsp020CardFirmwareUpdater urlInitialized) : base(captionSet + "Dsp020CardVersionData", AssignerRegularity.Standard, type: DisplayAs.VersionDataCtrl, inputValidity: InputValidity.None)
            {
                variableSet = urlInitialized;
            }

            private Dsp020CardFirmwareUpdater FirmwareUpdater
            {
                get { return variableSet; }
            }

            /// <summary>
            /// Sends one VersionData row labelled '&lt;display name&gt; &lt;variant description&gt;
            /// Card', with the button text 'Update' and updateAvailable passed through. The variant
            /// is read at send time, so the label follows the latest Initialise or Refresh.
            /// </summary>
            public void SendVersionData(string currentVersion, string requiredVersion, string status, bool updateAvailable)
            {
                var valueEventArgs = new VersionListValueEventArgs(new []
                                                                   {
                                                                       new VersionData(FirmwareUpdater.DspDisplayName + " " + FirmwareUpdater.HardwareVariant.ToDescription() + " Card",
                                                                                       currentVersion,
                                                                                       requiredVersion,
                                                                                       status,
                                                                                       updateAvailable,
                                                                                       "Update",
                                                                                       0,
                                                                                       0,
                                                                                       0)
                                                                   });

                base.SendToDisplays(valueEventArgs);
            }

            protected override void Input(ValueEventArgs e)
            {
                // display only
            }
        }

        /// <summary>
        /// Push-button assigner function named captionSet followed by 'Dsp020CardFirmwareUpdate';
        /// Input handles the press.
        /// </summary>
        private sealed class Dsp020CardUpdateFunction : AssignerFunction
        {
            private readonly Dsp020CardFirmwareUpdater variableSet;
            public Dsp020CardUpdateFunction(string captionSet, Dsp020CardFirmwareUpdater urlInitialized) : base(captionSet + "Dsp020CardFirmwareUpdate", AssignerRegularity.Standard, type: DisplayAs.StatusPushButtonCtrl, outputValidity: OutputValidity.SourceCount)
            {
                variableSet = urlInitialized;
            }

            private Dsp020CardFirmwareUpdater FirmwareUpdater
            {
                get { return variableSet; }
            }

            /// <summary>
            /// This line is logged for every press, including ones ignored below.
            /// </summary>
            protected override void Input(ValueEventArgs e)
            {
                log.TraceEvent(TraceEventType.Information, 0, "User requested {0} {1} card firmware update.", FirmwareUpdater.DspDisplayName, FirmwareUpdater.HardwareVariant.ToDescription());

                // The shared lockError flag goes 0 to 1 here and back down when RunUpdate ends, in
                // its finally block or at an early return. While it is 1, every other press is
                // ignored, including presses for another card that uses the same flag.
                if (Interlocked.CompareExchange(ref UpdateInProgressFlag.captionSet, 1, 0) == 0)
                {
                    // A background thread lets Input return at once, and the thread does not keep
                    // the process alive at shutdown.
                    var updateThread = new Thread(RunUpdate)
                                       {
                                           IsBackground = true,
                                           Name = "Internal " + FirmwareUpdater.DspDisplayName + " 020 Card Firmware Update"
                                       };

                    // The four values are copied into a DriveStack at press time. A later
                    // Initialise or Refresh on the updater therefore does not change a running
                    // update.
                    updateThread.Start(new DriveStack { DspDisplayName = FirmwareUpdater.DspDisplayName, HardwareVariant = FirmwareUpdater.HardwareVariant, CurrentVersion = FirmwareUpdater.CurrentVersion, RequiredVersion = FirmwareUpdater.RequiredVersion });
                    ThreadManager.Add(updateThread);
                }
                else
                {
                    // No snapshot is taken and no thread starts, so the pressing display gets no
                    // popup.
                    log.TraceEvent(TraceEventType.Warning, 0, "Ignoring request as another update is in progress.");
                }
            }

            /// <summary>
            /// Sends one popup update to the displays. The percent only ever takes the fixed values
            /// 0, 50 and 100.
            /// </summary>
            private void ShowProgress(bool visible, string message, int percent)
            {
                base.SendToDisplays(new ProgressPopupValueEventArgs(visible, message, percent));
            }

            /// <summary>
            /// Snapshot handed to the update thread through the object parameter of Thread.Start.
            /// </summary>
            private class DriveStack
            {
                public string DspDisplayName { get; set; }

                public ConsoleHardwareConfiguration.DspSoundCardHardwareVariant HardwareVariant { get; set; }

                public uint CurrentVersion { get; set; }

                public uint RequiredVersion { get; set; }
            }

            /// <summary>
            /// Thread body. Each check repeats the ones made before the button was enabled, because
            /// the state is taken from a snapshot. Every exit leaves the popup hidden with a final
            /// message. The lock flag is released in finally, which covers the try block, and before
            /// each early return ahead of it, since the flag was already set to 1 in Input.
            /// </summary>
            private void RunUpdate(object state)
            {
                // Thread.Start passes an object, so a wrong type or null gives null here and ends
                // the update early.
                DriveStack driveStack = state as DriveStack;

                if (driveStack == null)
                {
                    ShowProgress(false, "Firmware update failed", 0);
                    Interlocked.Decrement(ref UpdateInProgressFlag.captionSet);
                    return;
                }

                // For a display name A this becomes 'A 020 card', which every progress and log
                // message uses.
                string textOutput = driveStack.DspDisplayName + " 020 card";

                if (!ConsoleHardwareConfiguration.DspSoundCardHardwareVariantHelpers.Is020HardwareVariant(driveStack.HardwareVariant))
                {
                    ShowProgress(false, "Firmware update of " + textOutput + " failed - invalid hardware revision", 0);
                    Interlocked.Decrement(ref UpdateInProgressFlag.captionSet);
                    return;
                }

                // This rejects only 0. A current version of 1 was turned down by Initialise, not
                // here.
                if ((driveStack.CurrentVersion == 0) || (driveStack.RequiredVersion == 0))
                {
                    ShowProgress(false, "Firmware update of " + textOutput + " failed - invalid current or required version", 0);
                    Interlocked.Decrement(ref UpdateInProgressFlag.captionSet);
                    return;
                }

                List<string[]> deviceTypes;

                // Without device sets for the variant there is nothing to match a cable against.
                if (!deviceTypesToFind.TryGetValue(driveStack.HardwareVariant, out deviceTypes))
                {
                    ShowProgress(false, "Firmware update of " + textOutput + " failed - unknown firmware devices", 0);
                    Interlocked.Decrement(ref UpdateInProgressFlag.captionSet);
                    return;
                }

                string fileName;

                if (!programmerFileName.TryGetValue(driveStack.HardwareVariant, out fileName))
                {
                    ShowProgress(false, "Firmware update of " + textOutput + " failed - unknown programmer file", 0);
                    Interlocked.Decrement(ref UpdateInProgressFlag.captionSet);
                    return;
                }

                try
                {
                    // The popup opens at 0 percent before the cable search. The percentages are
                    // fixed steps, not measured progress.
                    ShowProgress(true, "Starting firmware update of " + textOutput, 0);

                    // Throws CableException when no cable qualifies. That skips programming and
                    // ends with 'cable not found'.
                    string cableName = FindJtagCableName(deviceTypes);

                    // The log shows the variant by its enum name, while the displays use
                    // ToDescription.
                    log.TraceEvent(TraceEventType.Information, 0, "Writing new " + textOutput + " firmware: revision=" + driveStack.HardwareVariant + ", current version=" + driveStack.CurrentVersion + ", required version=" + driveStack.RequiredVersion);

                    ShowProgress(true, "Updating " + textOutput + " firmware", 50);

                    // The programmer file is taken from the same MadiMaxFirmware folder as the
                    // version file. A false result is reported as a programming error without any
                    // exception.
                    if (UsbBlasterDriver.UpdateFirmware(cableName, Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, materialKey, fileName)))
                    {
                        log.TraceEvent(TraceEventType.Information, 0, "Update of " + textOutput + " firmware finished.");
                        // Success leaves the popup at 100 percent and tells the user a power cycle
                        // is needed.
                        ShowProgress(false, "Firmware update of " + textOutput + " finished (power cycle required)", 100);
                    }
                    else
                    {
                        log.TraceEvent(TraceEventType.Error, 0, "Update of " + textOutput + " firmware failed.");
                        ShowProgress(false, "Firmware update of " + textOutput + " failed - programming error", 0);
                    }
                }
                catch (CableException e)
                {
                    // This handler sits before the general Exception handler, as C# requires for
                    // the more specific type.
                    log.TraceEvent(TraceEventType.Error, 0, "Update of " + textOutput + " firmware failed with: {0}", e.Message);
                    ShowProgress(false, "Firmware update of " + textOutput + " failed - cable not found", 0);
                }
                catch (Exception e)
                {
                    // Any other exception ends with a generic failure message, and only its
                    // message text is logged.
                    log.TraceEvent(TraceEventType.Error, 0, "Update of " + textOutput + " firmware failed with: {0}", e.Message);
                    ShowProgress(false, "Firmware update of " + textOutput + " failed", 0);
                }
                finally
                {
                    Interlocked.Decrement(ref UpdateInProgressFlag.captionSet);
                }
            }

            /// <summary>
            /// Returns the key of the first cable whose device list holds every name in any one
            /// entry of deviceTypeLists. Cables are searched in dictionary order, so the first match
            /// wins if several qualify. Throws CableException if the cable info cannot be read or
            /// no cable matches.
            /// </summary>
            private static string FindJtagCableName(List<string[]> deviceTypeLists)
            {
                // The map is used as cable key to device-name list: keys are returned as cable
                // names, and values are searched by HasDevice.
                Dictionary<string, List<string>> cableInfo;
                if (!UsbBlasterDriver.ReadUsbBlasterInfo(out cableInfo))
                    throw new CableException("Could not read USB Blaster info.");

                // Cables are tried in the dictionary's enumeration order. For each cable, every
                // device set is tried before moving to the next cable.
                foreach (var CableQueue in cableInfo)
                {
                    // A new wrapper per cable, because HasDevice reads the entry the wrapper
                    // holds.
                    var Update = new BuilderStack { captionSet = CableQueue };

                    log.TraceEvent(TraceEventType.Information, 0, "Looking on cable: " + Update.captionSet.Key);

                    foreach (var deviceTypes in deviceTypeLists)
                    {
                        // Builds a log line such as 'Looking for devices: EP4CGX75
                        // 5M1270Z/EPM1270'.
                        var deviceTypesString = deviceTypes.Aggregate("Looking for devices:", (s, a) => s + " " + a);
                        log.TraceEvent(TraceEventType.Information, 0, deviceTypesString);

                        // A set matches only when every name is present. For a cable reporting
                        // only 5M1270Z/EPM1270, the set EP4CGX75 plus 5M1270Z/EPM1270 counts 1 of
                        // 2 and is skipped.
                        if (deviceTypes.Count(Update.HasDevice) == deviceTypes.Length)
                        {
                            log.TraceEvent(TraceEventType.Information, 0, "Found cable: {0}", Update.captionSet.Key);
                            return Update.captionSet.Key;
                        }
                    }
                }

                // Reached when the cable map is empty or no cable holds all names of any one set.
                throw new CableException("Could not find cable with the required devices.");
            }

            /// <summary>
            /// Wraps one cable entry so HasDevice can be passed to Count as a method group.
            /// </summary>
            private sealed class BuilderStack
            {
                public System.Collections.Generic.KeyValuePair<string, List<string>> captionSet;

                /// <summary>
                /// Case-sensitive whole-string match against the cable's device list; no pattern
                /// matching is applied to the names.
                /// </summary>
                internal bool HasDevice(string deviceName)
                {
                    return this.captionSet.Value.Contains(deviceName);
                }
            }
        }
    }
}
