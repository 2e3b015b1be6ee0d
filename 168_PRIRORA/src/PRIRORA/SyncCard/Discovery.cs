/*
 * Watches for USB devices that report the sync card's description. When one appears and the
 * environment allows it, the code opens a raw stream to the device and hands it to a
 * SyncCardConnection registered with SyncCardManager. Start subscribes to physical-model changes
 * and registers HandleDetectedSyncCard with PriroraDeviceDetector on the first call only; later
 * calls just clear the stop flag. A model change asks the detector to redetect. Stop and
 * HandleDetectedSyncCard both run under mSyncObject, so a detection in progress finishes before
 * Stop sets its flag and releases the connection, and detections after that return at once until
 * Start runs again.
 */
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.ValdaRio;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;
using System.Threading;
// The card and its link, declared in the namespace SyncCard (SyncCard/).
using SyncCardConnection = global::SyncCard.SyncCardConnection;
using SyncCardStreamRaw = global::SyncCard.SyncCardStreamRaw;

namespace PRIRORA.SyncCard
{
    public class Discovery : Singleton<Discovery>
    {
        /// <summary>
        /// Cards are recognised by this USB device description, which Start passes to
        /// PriroraDeviceDetector along with the handler.
        /// </summary>
        private const string sSyncCard3gUsbDescription = "FT245R USB FIFO";
        private static readonly SeverityTraceSource sTraceSource = new SeverityTraceSource("SyncCard.Discovery", SourceLevels.Information);
        /// <summary>
        /// Guards mStopExecution and the swap of connections; it is held for the whole of a
        /// detection, including the one-second pause in OpenNewSyncCardConnection.
        /// </summary>
        private readonly object mSyncObject = new object();
        private bool mStopExecution;
        /// <summary>
        /// Makes Start subscribe and register only once, so repeated Start and Stop cycles add no
        /// duplicate handlers.
        /// </summary>
        private bool mFirstExecution = true;

        public void Start()
        {
            if(mFirstExecution == true)
            {
                PhysicalModelSettingViewer.TheSettingsViewer.CurrentPhysicalModelViewer.ValueChanged += PhysicalModel_ValueChanged;
                PriroraDeviceDetector.RegisterForDeviceInfo(sSyncCard3gUsbDescription, HandleDetectedSyncCard);
                mFirstExecution = false;
            }
            // Cleared on every call, so Start after Stop turns handling of detections back on
            // without registering again.
            mStopExecution = false;
        }
        
        /// <summary>
        /// Returns true only when all three checks pass: the physical model is not one of the two
        /// virtual models, the process runs on a console or is set to pretend it does, and, where
        /// TCM is supported, this machine's rank is Main or StandAlone. It is checked on every
        /// detection, so the answer follows the current settings.
        /// </summary>
        private static bool StartIfEnvironmentIsCorrect()
        {
            var physicalModel = PhysicalModelSettingViewer.TheSettingsViewer.CurrentPhysicalModelViewer.GetValue();
            if (physicalModel == PhysicalModel.VirtualTenFiveOne || physicalModel == PhysicalModel.VirtualTenTwo)
            {
                // No sync card on these models
                return false;
            }

            if (TempestUtils.ProcessUtil.IsOnAConsole == false && TempestUtils.ProcessUtil.PretendOnAConsole == false) return false;

            // This is for TCM use mainly
            if(Options.Options.SupportsTcm == true && (NetworkGroupManager.Instance.GetMachineRank() != MachineRank.Main &&
                NetworkGroupManager.Instance.GetMachineRank() != MachineRank.StandAlone))
            {
                sTraceSource.TraceEvent(TraceEventType.Information, 0, "StartIfEnvironmentIsCorrect: Discovery not starting TCM as not MachineRank.Main or MachineRank.StandAlone.");
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// A model change can change the result of StartIfEnvironmentIsCorrect, so the detector is
        /// asked to redetect.
        /// </summary>
        private static void PhysicalModel_ValueChanged(object sender, EventArgs e)
        {
            PriroraDeviceDetector.PromptRedetection();
        }
        /// <summary>
        ///     Stop sync card discovery and release the current connection.
        /// </summary>
        public void Stop()
        {
            // Taking the lock waits for any detection in progress, so the connection released here
            // is not replaced straight after by that detection.
            lock (mSyncObject)
            {
                mStopExecution = true;
                SyncCardConnection toDelete = SyncCardManager.Instance.UnregisterActionAndDeleteImage;
                if (toDelete != null) toDelete.ClearAssembly();
            }
        }

        /// <summary>
        /// Order of steps: stop flag, environment check, early return if the held connection has
        /// this serial and ViewNode is true, otherwise release it, then open and start a new
        /// stream, attach it to the held or a new connection, register a new connection if the
        /// manager holds none, and call ResendValues.
        /// </summary>
        private void HandleDetectedSyncCard(PriroraDeviceCommunication context)
        {
            lock (mSyncObject)
            {
                if (mStopExecution) return;

                if (! StartIfEnvironmentIsCorrect()) return;

                var serialNumber = context.Identifier;

                var current = SyncCardManager.Instance.UnregisterActionAndDeleteImage;
                // A held connection with another serial, or with ViewNode false, is released
                // before the new stream is opened.
                if (current != null)
                {
                    // We are still connected
                    if (current.OrderOptions == serialNumber && current.ViewNode == true)
                    {
                        sTraceSource.TraceEvent(TraceEventType.Verbose, 0, "TryDiscoverCard: {0} already discovered and online", serialNumber);
                        return;
                    }
                    // Need to relaease
                    current.ClearAssembly();
                }

                sTraceSource.TraceEvent(TraceEventType.Information, 0, "TryDiscoverCard: New Sync Card found");

                // Stays null on every early return; those returns leave the method before the
                // registration below is reached.
                SyncCardConnection finalSyncCardConnection = null;
                SyncCardStreamRaw tempStream = null;

                // The finally block disposes tempStream on every early return. It is set to null
                // once the connection takes the stream, so the stream it now owns is not disposed.
                tempStream = OpenNewSyncCardConnection(context);
                try
                {
                    if (tempStream == null)
                    {
                        sTraceSource.TraceEvent(TraceEventType.Information, 0, "TryDiscoverCard: Failed to open FTDI connection to {0}", serialNumber);
                        return;
                    }

                    sTraceSource.TraceEvent(TraceEventType.Information, 0, "TryDiscoverCard: Opened FTDI connection to {0}", serialNumber);


                    // A false result closes the stream and aborts; the finally block then disposes
                    // it as well, since tempStream is still set.
                    if (!SyncCardConnection.HideFunction(tempStream))
                    {
                        sTraceSource.TraceEvent(TraceEventType.Error, 0, "TryDiscoverCard: Failed to start Sync Card {0}", serialNumber);
                        tempStream.Close();
                        return;
                    }
                    sTraceSource.TraceEvent(TraceEventType.Information, 0, "TryDiscoverCard: Sync card {0} started", serialNumber);

                    // The manager may still hold a connection here, such as the one released
                    // above; it is reused with the new stream only when its OrderOptions equals
                    // the detected serial.
                    finalSyncCardConnection = SyncCardManager.Instance.UnregisterActionAndDeleteImage;
                    if (finalSyncCardConnection == null)
                    {
                        // New connection
                        finalSyncCardConnection = new SyncCardConnection(serialNumber);
                    }
                    else
                    {
                        // updating - check its consistent
                        if (serialNumber != finalSyncCardConnection.OrderOptions)
                        {
                            sTraceSource.TraceEvent(TraceEventType.Error, 0, "TryDiscoverCard: Card rediscovered with different serial! Was " + finalSyncCardConnection.OrderOptions + " found " + serialNumber);
                            tempStream.Close();

                            return;
                        }
                    }
                    // The connection receives both the stream and the device description reported
                    // by the detector.
                    finalSyncCardConnection.ResolveStream(tempStream, context.Description);
                    // Ownership of the stream has passed to the connection; clearing the local
                    // keeps the finally block from disposing it.
                    tempStream = null;
                }
                finally
                {
                    if (tempStream != null) tempStream.Dispose();
                }

                // When a held connection was reused above, the manager is not empty and this
                // registration is skipped.
                if (SyncCardManager.Instance.UnregisterActionAndDeleteImage == null) // Check we've not raced
                {
                    SyncCardManager.Instance.CleanPcitureAndDeleteImage(finalSyncCardConnection);
                }

                // Runs for both new and reused connections.
                SyncCardManager.Instance.ResendValues();
            }

        }

        /// <summary>
        /// Returns an opened, flushed stream or null. On a failed Open the stream is closed and
        /// disposed here, so the caller has nothing to clean up.
        /// </summary>
        private static SyncCardStreamRaw OpenNewSyncCardConnection(PriroraDeviceCommunication context)
        {
            PriroraAssert.Assert(context != null);
            sTraceSource.TraceEvent(TraceEventType.Information, 0, "OpenNewSyncCardConnection for " + context.Identifier);

            var toReturn = new SyncCardStreamRaw(context);
            // open existing stream
            if (toReturn.Open() == false)
            {
                toReturn.Close();
                toReturn.Dispose();

                sTraceSource.TraceEvent(TraceEventType.Error, 0, "OpenNewSyncCardConnection: Failed to open new connection to " + context.Identifier);
                return null;
            }
            toReturn.ExitToolbox(context);
            // Called while HandleDetectedSyncCard holds mSyncObject, so during a detection Stop
            // blocks for at least this second.
            Thread.Sleep(1000); // wait a moment
            toReturn.Flush();

            return toReturn;

        }
    }
}
