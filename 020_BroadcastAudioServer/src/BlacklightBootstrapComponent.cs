/*
 * Wires the Blacklight hardware into the audio engine when the composition container builds this
 * exported bootstrap part. Hardware status changes from the detection announcer go to the engine's
 * Blacklight status push handler. MADI and Blacklight port lock updates go to callbacks on a
 * listener and on the port update handler, and the engine's Blacklight redundancy control is
 * handed to that same handler. Updates start only after every hook is assigned.
 */
using System.ComponentModel.Composition;

namespace BroadcastAudioServer
{
    using PRIRORA.AudioEngineLib;
    using PRIRORA.Blacklight;
    using PRIRORA.BulkIO;
    using PRIRORA.UtilsLib;
    using PRIRORA.UtilsLib.Platform.Composition;

    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class BlacklightBootstrapComponent : ServerBootstrapComponent
    {
        /// <summary>
        /// All the wiring happens in this constructor, so it runs each time the container creates
        /// the part.
        /// </summary>
        [ImportingConstructor]
        private BlacklightBootstrapComponent(BlacklightPortDriversManager blacklightPortDriverManager)
        {
            BlacklightDeviceDetectionAnnouncer blacklightDeviceDetectionAnnouncer = BlacklightDeviceDetectionAnnouncer.Instance;
            MadiPortsSignalLockStatusListener madiPortsSignalLockStatusListener = new MadiPortsSignalLockStatusListener();
            blacklightDeviceDetectionAnnouncer.SetHardwareStatusChangeAnnouncer(AudioEngine.Instance.BlacklightStatusPushHandler);
            AudioEngine.Instance.MadiPortsLockStatus.HardwareRangeSignalLockUpdateHandler = madiPortsSignalLockStatusListener.SignalLockUpdateHandler; 
            BlacklightPortUpdatesHandler blacklightPortUpdateHandler = new BlacklightPortUpdatesHandler(blacklightPortDriverManager, blacklightDeviceDetectionAnnouncer);

            // This handler does all of the configuration necessary to represent the status of BLCC ports.
            AudioEngine.Instance.BlacklightPortsLockStatus.HardwareRangeSignalLockUpdateHandler =
                blacklightPortUpdateHandler.SignalLockUpdateHandler;
            AudioEngine.Instance.BlacklightPortsRedundancyControl.RedundancyController = blacklightPortUpdateHandler.RedundancyController;

            // Started last, after both engine hooks above already point at this handler's signal
            // lock callback and redundancy controller.
            blacklightPortUpdateHandler.StartHandlingUpdates();
        }
    }
}
