namespace PRIRORA.AudioEngineLib
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;

    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;
    using global::AudioEngine;

    /// <summary>
    /// Class to support updating external 051 card firmware
    /// </summary>
    public static class External051CardFirmwareUpdater
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("External051CardFirmwareUpdater", SourceLevels.Verbose);

        /// <summary>
        /// Allows callback of progress to interested parties.
        /// </summary>
        /// <param name="updateInProgress">True if the update is in progress, false if finished</param>
        /// <param name="message">The progress message</param>
        /// <param name="percentageProgress">The progress in percent</param>
        public delegate void UpdateProgress(bool updateInProgress, string message, int percentageProgress);

        /// <summary>
        /// Starts a background thread that updates the external 051 card firmware.
        /// </summary>
        /// <param name="updateProgress">Required to push information back to the status bar.</param>
        /// <param name="cardIndex">Index of the external 051 card to be updated</param>
        /// <param name="fullFilePath">File containing new firmware</param>
        /// <param name="currentVersion">Version of the current firmware</param>
        /// <param name="requiredVersion">Version of the new firmware</param>
        /// <returns>False if another update is already in progress, true otherwise.</returns>
        public static bool DoUpdate(
            UpdateProgress updateProgress, 
            int cardIndex, 
            string fullFilePath, 
            uint currentVersion, 
            uint requiredVersion)
        {
            var args = new
                       {
                           updateProgress, 
                           cardIndex, 
                           fullFilePath, 
                           currentVersion, 
                           requiredVersion
                       };

            var success = true;
            // UpdateInProgressFlag.captionSet works as a process-wide busy flag, where 0 means idle.
            // Only the caller that changes it from 0 to 1 starts an update.
            if (0 == Interlocked.CompareExchange(ref UpdateInProgressFlag.captionSet, 1, 0))
            {
                // create thread to carry out the update
                Thread thread = new Thread(() =>
                                           RunUpdate(
                                               args.updateProgress, 
                                               args.cardIndex, 
                                               args.fullFilePath, 
                                               args.currentVersion, 
                                               args.requiredVersion))
                                {
                                    IsBackground = true, 
                                    Name = "External 051 Card Firmware Update"
                                };

                thread.Start();
                ThreadManager.Add(thread);
            }
            else
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Runs on the background thread. Progress is reported as 0, then 50, then 100 on success
        /// or 0 on failure. The busy flag is always cleared in finally, even after an exception.
        /// </summary>
        private static void RunUpdate(
            UpdateProgress updateProgress, 
            int cardIndex, 
            string fileName, 
            uint currentVerson, 
            uint wantedVersion)
        {
            try
            {
                updateProgress(true, "Starting firmware update of external 051 card", 0);

                // Get the USB Blaster cable that has no devices
                string cable = GetUsbBlasterCable();

                s_trace.TraceEvent(
                    TraceEventType.Information, 
                    0, 
                    "Writing new external 051 card firmware to card=" + cardIndex + ": current version=" + currentVerson +
                    ", required version=" + wantedVersion);

                updateProgress(true, "Updating firmware of external 051 card", 50);

                if (UsbBlasterDriver.UpdateFirmware(cable, fileName))
                {
                    s_trace.TraceEvent(
                        TraceEventType.Information, 
                        0, 
                        "Update of external 051 card firmware finished.");

                    updateProgress(false, "Firmware update of external 051 card finished", 100);
                }
                else
                {
                    s_trace.TraceEvent(
                        TraceEventType.Error, 
                        0, 
                        "Update of external 051 card firmware failed.");

                    updateProgress(false, "Firmware update of external 051 card failed - programming error", 0);
                }
            }
            catch (UsbBlaster.CableException e) 
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Update of external 051 card firmware failed with: {0}", e.Message);
                updateProgress(false, "Firmware update of external 051 card failed - cable not found", 0);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Update of external 051 card firmware failed with: {0}", e.Message);
                updateProgress(false, "Firmware update of external 051 card failed", 0);
            }
            finally
            {
                Interlocked.Decrement(ref UpdateInProgressFlag.captionSet);
            }
        }

        /// <summary>
        /// Exactly one cable must have no devices attached. Zero or several such cables throw
        /// CableException, so the target can't be chosen by mistake.
        /// </summary>
        private static string GetUsbBlasterCable()
        {
            Dictionary<string, List<string>> cables;
            if (!UsbBlasterDriver.ReadUsbBlasterInfo(out cables))
            {
                throw new UsbBlaster.CableException("Could not read USB Blaster info.");
            }

            // Waits 5 seconds after reading the cable list.
            Thread.Sleep(5000);

            var devicelessCables = cables.Where(cable => cable.Value.Count == 0).ToList();

            if (devicelessCables.Count == 1)
            {
                return devicelessCables[0].Key;
            }

            throw new UsbBlaster.CableException(
                    String.Format("Found {0} cables with no devices. Expecting 1.", devicelessCables.Count));
        }

    }
}
