using PRIRORA.AssignerLib;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;

using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.AudioEngineLib;

namespace AudioEngine
{
    /// <summary>
    /// Provides a switch function to allow the user to determine whether or not the driver should
    /// use alternative firmware.
    /// 
    /// This function does not transfer the firmware to the OmniCore Processor but rather leaves this
    /// to the user through the OmniCore Processor Firmware Transfer utility.
    /// </summary>
    internal sealed class ToggleInternal023CardFirmwareFunction : PRIRORA.AssignerLib.AssignerFunction
    {
        /// <summary>
        /// Severity trace source for this module.
        /// </summary>
        private static readonly PRIRORA.Severity.SeverityTraceSource Source = new PRIRORA.Severity.SeverityTraceSource("ToggleInternal023CardFirmwareFunction", System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// Debugging file to designate presence of target firmware.
        /// </summary>
        private static string DebugFile
        {
            // This file holds the user's request and persists it across restarts, because the
            // toggle state is read back from it at startup.
            get { return Path.Combine(SystemFilePaths.ConfigFileDir, "UseAlt023CardInternalFirmware.txt"); }
        }

        /// <summary>
        /// File indicating that the alternative firmware is currently in place.
        /// </summary>
        private static string CurrentFile
        {
            // This file marks that the alternative firmware is the one currently copied into
            // place.
            get { return UpdateFileAccess.BuildFilePath("\\Firmware023\\UsingAlt023CardInternalFirmware.txt"); }
        }
        
        /// <summary>
        /// Internal cache of current feature toggle state that is supported by this object.
        /// </summary>
        private bool m_toggleCache;

        /// <summary>
        /// Current toggle state.
        /// </summary>
        private bool ToggleValue
        {
            get { return m_toggleCache; }
            set
            {
                try
                {
                    // only write flag file if value changes (it should)
                    if (value != this.m_toggleCache)
                    {
                        if (value)
                        {
                            Source.TraceInformation("User is requesting to use alternative 023 card firmware.");
                            if (!File.Exists(DebugFile))
                            {
                                // The created stream is disposed at once so the empty flag file is
                                // not held open.
                                File.Create(DebugFile).Dispose();
                            }
                        }
                        else
                        {
                            Source.TraceInformation("User is cancelling request to use alternative 023 card firmware.");
                            if (File.Exists(DebugFile))
                            {
                                File.Delete(DebugFile);
                            }
                        }

                        // update internal cache of toggle state
                        m_toggleCache = value;

                        // update the outside world
                        this.UpdateFunctionValues();
                    }
                }
                catch (Exception ex)
                {
                    Source.TraceEvent(TraceEventType.Error, 0, "Failed to set to update request with {0}", ex);
                }
            }
        }
     
        /// <summary>
        /// Constructor.
        /// </summary>
        public ToggleInternal023CardFirmwareFunction() :
            base("ToggleInternal023CardFirmware", AssignerRegularity.Global, 0, 0, DisplayAs.Button, null, InputValidity.Store, OutputValidity.Store, DisplayUnits.Unity, LedColourType.BlueRedSwitch, true)
        {
            // Read settings file to determine current state of toggle
            this.InitializeToggleCache();

            // Ensure correct file is in place
            ConfigureAlternativeFirmwareFile();
        }
        
        /// <summary>
        /// Initializes state of toggle.
        /// </summary>
        private void InitializeToggleCache()
        {
            // The cached state comes from the request file alone, not from which firmware is
            // currently in place.
            this.m_toggleCache = File.Exists(DebugFile);

            // Apply new setting to transports
            this.UpdateFunctionValues();
        }

        /// <summary>
        /// Ensures behaviour is in sync with toggle state.
        /// </summary>
        private static void ConfigureAlternativeFirmwareFile()
        {
            try
            {
                // Files are swapped only when the request and current-state files disagree, so
                // repeated startups with no change leave the firmware alone.
                if (File.Exists(DebugFile))
                {
                    if (!File.Exists(CurrentFile))
                    {
                        Source.TraceInformation("User has requested to use alternative 023 card firmware. Toggling files.");
                        // switch firmware
                        string firmware = UpdateFileAccess.BuildFilePath("\\Firmware023\\Firmware023Local.hex") ?? string.Empty;

                        if (string.IsNullOrEmpty(firmware))
                            throw new ArgumentException("Cannot build target firmware file path.");
                        
                        string version = UpdateFileAccess.BuildFilePath("\\Firmware023\\Firmware023Local_version.txt") ?? string.Empty;

                        if (string.IsNullOrEmpty(version))
                            throw new ArgumentException("Cannot build target version file path.");
                        
                        // The ".alt" files sit next to the target with the same base name, such as
                        // Firmware023Local.alt, and overwrite the live hex and version files.
                        string alt = Path.ChangeExtension(firmware, ".alt");
                        string altVer = Path.ChangeExtension(version, ".alt");

                        File.Copy(alt, firmware, true);
                        File.Copy(altVer, version, true);

                        // create flag
                        File.Create(CurrentFile).Dispose();
                    }
                }
                else
                {
                    if (File.Exists(CurrentFile))
                    {
                        Source.TraceInformation("User has requested to use original 023 card firmware. Toggling files.");
                        // switch firmware
                        string firmware = UpdateFileAccess.BuildFilePath("\\Firmware023\\Firmware023Local.hex") ?? string.Empty;

                        if (string.IsNullOrEmpty(firmware))
                            throw new ArgumentException("Cannot build target firmware file path.");

                        string version = UpdateFileAccess.BuildFilePath("\\Firmware023\\Firmware023Local_version.txt") ?? string.Empty;

                        if (string.IsNullOrEmpty(version))
                            throw new ArgumentException("Cannot build target version file path.");

                        // The ".org" files hold the originals and are restored over the live
                        // files.
                        string org = Path.ChangeExtension(firmware, ".org");
                        string orgVer = Path.ChangeExtension(version, ".org");

                        File.Copy(org, firmware, true);
                        File.Copy(orgVer, version, true);

                        // remove flag
                        File.Delete(CurrentFile);
                    }
                }

            }
            catch(Exception ex)
            {
                Source.TraceEvent(TraceEventType.Error, 0, "Failed to toggle 023 card firmware with {0}", ex);
            }
        }

        /// <summary>
        /// Update state and LEDs.
        /// </summary>
        private void UpdateFunctionValues()
        {
            this.SendToDisplays(this.ToggleValue ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }

        /// <summary>
        /// Overridden function to allow the user to toggle the alternative firmware flag.
        /// </summary>
        /// <param name="e">Event arguments for the user input.</param>
        protected override void Input(ValueEventArgs e)
        {
            SwitchValueEventArgs sa = e as SwitchValueEventArgs;
            // Only a release toggles the value, so a single press and release flips it once.
            if (null != sa && sa.SwitchValue == SwitchEventType.Released)
                this.ToggleValue = !this.ToggleValue;
        }
    }
}
