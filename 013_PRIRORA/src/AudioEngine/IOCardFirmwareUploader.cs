/*
 * Sends firmware images for IO cards to the DSP over the active connection and exposes whether
 * that is currently allowed, which depends only on the clock running at 96 kHz.
 * IOCardFirmwareUploader follows the sample rate from ClockControl, sets UpdateReference from it
 * and raises rootLock on each change; IOFirmwareUpdateFunction listens to rootLock to enable or
 * disable its input and to rootNode to show a progress popup. A request from the function's Input
 * goes through UpdateFirmware, which checks the enabled state and an in-progress flag, reads the
 * image file, raises rootNode, then sends the image followed by a header describing it.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.AudioEngineLib.IO;
using PRIRORA.NetworkTypes;

namespace AudioEngine
{
    /// <summary>
    /// Creates a child property by which to update DSP cards.
    /// </summary>
    internal sealed class IOCardFirmwareUploader
    {
        /// <summary>
        /// Together with sampleRateTolerance this defines the only clock rate at which updates are
        /// allowed; see IsSampleRateValidForUpdate.
        /// </summary>
        private const float updateSampleRate = 96000f;

        private const float sampleRateTolerance = 0.01f;

        private const int UpdateDspFirmwareMessageId = 73;

        private const int DspFirmwareHeaderMessageId = 78;

        /// <summary>
        /// Image paths chosen by GetFirmwareFileName; only the 023 image comes in local and
        /// external variants.
        /// </summary>
        public const string LocalFirmwareBuildFileName = @"\Firmware023\Firmware023Local.hex";

        private const string ExternalFirmwareBuildFileName = @"\Firmware023\Firmware023External.hex";

        private const string Card053FirmwareBuildName = @"\Firmware053\Firmware053.hex";

        private const string Card041FirmwareBuildName = @"\Firmware041\Firmware041.hex";




        private readonly RequiredVersionsCatalogue cataloguedVersions;

        private readonly DspConnections dspConnections;

        private bool dspUpdateEnabled;




        /// <summary>
        /// Subscribes to rate changes and then evaluates ClockControl.SampleRate, so
        /// UpdateReference starts correct; nothing listens to rootLock yet at that point, which is
        /// why IOFirmwareUpdateFunction reads UpdateReference itself when it is built.
        /// </summary>
        public IOCardFirmwareUploader(RequiredVersionsCatalogue requiredVersions,
                           DspConnections connections,
                           ClockControl clockControl)
        {
            cataloguedVersions = requiredVersions;
            dspConnections = connections;

            // Register for clock control events
            clockControl.SampleRateChanged += OnSampleRateChanged;

            // Check state for initial situation
            UpdateEnabledState(clockControl.SampleRate);
        }




        private RequiredVersionsCatalogue RequiredVersionsCatalogue
        {
            get { return cataloguedVersions; }
        }




        private static string GetFirmwareFileName(IOCard card, bool local)
        {
            // Unknown cards throw ArgumentOutOfRangeException; IOCard.urlInitialized and
            // IOCard.generatorID share the 023 images, IOCard.rootManager and IOCard.versionCache
            // share the 053 image, and the local flag matters only for the 023 pair.
            switch (card)
            {
                default:
                    throw new ArgumentOutOfRangeException("card");

                case IOCard.urlInitialized:
                case IOCard.generatorID:
                    return local
                               ? LocalFirmwareBuildFileName
                               : ExternalFirmwareBuildFileName;

                case IOCard.rootManager:
                case IOCard.versionCache:
                    return Card053FirmwareBuildName;

                case IOCard.captionSet:
                    return Card041FirmwareBuildName;
            }
        }




        public bool UpdateReference
        {
            get { return dspUpdateEnabled; }

            private set
            {
                // Raises the changed event only on a real transition, so IOFirmwareUpdateFunction does not
                // refresh its input validity for nothing.
                if (dspUpdateEnabled == value)
                {
                    return;
                }

                dspUpdateEnabled = value;
                RaiseUpdateEnabledChanged();
            }
        }




        /// <summary>
        /// rootLock fires only when the result differs: moving from 96000 to 48000 disables updates
        /// and raises it once, and a further 48000 report raises nothing.
        /// </summary>
        private void UpdateEnabledState(double desiredSampleRate)
        {
            UpdateReference = IsSampleRateValidForUpdate(desiredSampleRate);
        }




        /// <summary>
        /// The payload is the image length as an int followed by the image bytes; for a 10000-byte
        /// image the message is allocated with 10000 + 1024 = 11024 bytes.
        /// </summary>
        private void SendFirmware(byte[] buffer)
        {
            // Buffer length is padded by an amount found experimentally to
            // prevent the dsp card pstates code from rebooting.
            TxMessage msg = TxMessage.Allocate(UpdateDspFirmwareMessageId, buffer.Length + (32 * 32));
            msg.AddInt(buffer.Length);
            msg.AddBytes(buffer);

            dspConnections.ActiveConnection.SendMessage(msg, false);
        }




        /// <summary>
        /// Uses a fixed 128-byte message of four ints, the last being the length of the image that
        /// SendFirmware has already sent.
        /// </summary>
        private void SendFirmwareHeader(int majorVersion,
                             int minorVersion,
                             IOCard cardToUpdate,
                             int firmwareLength)
        {
            TxMessage msg = TxMessage.Allocate(DspFirmwareHeaderMessageId, 128);
            msg.AddInt(majorVersion);   // message version
            msg.AddInt(minorVersion);   // PSM firmware version in BCD
            msg.AddInt((int)cardToUpdate); // card to be updated
            msg.AddInt(firmwareLength);

            dspConnections.ActiveConnection.SendMessage(msg, false);
        }

        /// <summary>
        /// Returns false without sending when updates are disabled or the in-progress flag is
        /// already taken; Interlocked.CompareExchange sets it from 0 to 1 atomically, so of two
        /// concurrent calls only one proceeds. Returns true once image and header are handed to the
        /// active connection, not when the card has finished. An unknown card throws from
        /// TraceUpdateRequest before either check.
        /// </summary>
        public bool UpdateFirmware(int majorVersion,
            int minorVersion,
            IOCard cardToUpdate,
            bool localPSM)
        {
            // Debug trace
            TraceUpdateRequest(cardToUpdate, localPSM);

            // Refuse if it's not enabled
            if (!UpdateReference)
            {
                IOFirmwareUpdater.Trace.TraceEvent(TraceEventType.Warning, (int)PRIRORA.Severity.TraceEvent.General, "Ignoring request as update is not enabled.");
                return false;
            }

            // Must be thread safe
            if (Interlocked.CompareExchange(ref UpdateInProgressFlag.captionSet, 1, 0) != 0)
            {
                // Update already running. Ignore
                IOFirmwareUpdater.Trace.TraceEvent(TraceEventType.Warning, (int)PRIRORA.Severity.TraceEvent.General, "Ignoring request as another update is in progress.");
                return false;
            }

            // Get file
            byte[] buffer = UpdateFileAccess.ReadFileIntoMemory(GetFirmwareFileName(cardToUpdate, localPSM));

            // Announce the update start
            RaiseUpdateStarted();

            // Send file
            SendFirmware(buffer);

            // Tell DSP firmware
            SendFirmwareHeader(majorVersion, minorVersion, cardToUpdate, buffer.Length);

            return true;
        }




        /// <summary>
        /// Trace message for DSP update started by user.
        /// </summary>
        private void TraceUpdateRequest(IOCard card, bool local)
        {
            // Maps the card to a display label and to the versioned component whose required
            // version is traced; for the 023 cards the component follows local, matching the image
            // GetFirmwareFileName picks.
            string cardText;
            VersionedComponent requiredComponent;

            switch (card)
            {
                default:
                    throw new ArgumentOutOfRangeException("card");

                case IOCard.urlInitialized:
                    cardText = "023 A";
                    requiredComponent = (local ? VersionedComponent.Card023Local : VersionedComponent.Card023External);
                    break;

                case IOCard.generatorID:
                    cardText = "023 B";
                    requiredComponent = (local ? VersionedComponent.Card023Local : VersionedComponent.Card023External);
                    break;

                case IOCard.rootManager:
                    cardText = "053 A";
                    requiredComponent = VersionedComponent.Card053;
                    break;

                case IOCard.versionCache:
                    cardText = "053 B";
                    requiredComponent = VersionedComponent.Card053;
                    break;

                case IOCard.captionSet:
                    cardText = "041";
                    requiredComponent = VersionedComponent.Card041;
                    break;
            }

            IOFirmwareUpdater.Trace.TraceEvent(
                TraceEventType.Information,
                (int)PRIRORA.Severity.TraceEvent.General,
                "User requested {0} card firmware update: required version={1}",
                cardText,
                RequiredVersionsCatalogue.GetRequiredVersion(requiredComponent));
        }




        private void OnSampleRateChanged(ClockControl.SampleRateData sampleRateData)
        {
            UpdateEnabledState(sampleRateData.ActualSampleRate);
        }




        /// <summary>
        /// The comparison is done in double with a 0.01 tolerance: 96000.005 passes, while 95999.9
        /// and 48000 do not.
        /// </summary>
        private static bool IsSampleRateValidForUpdate(double sampleRate)
        {
            return Math.Abs(updateSampleRate - sampleRate) < sampleRateTolerance;
        }




        /// <summary>
        /// Raised when a firmware update starts.
        /// </summary>
        public event EventHandler rootNode;


        /// <summary>
        /// Raised after the image has been read into memory and before the image and header are
        /// sent.
        /// </summary>
        private void RaiseUpdateStarted()
        {
            EventHandler handler = rootNode;
            if (handler != null)
            {
                handler.Invoke(this, EventArgs.Empty);
            }
        }




        /// <summary>
        /// Raised when the update enabled state changes.
        /// </summary>
        public event EventHandler rootLock;


        private void RaiseUpdateEnabledChanged()
        {
            EventHandler handler = rootLock;
            if (handler != null)
            {
                handler.Invoke(this, EventArgs.Empty);
            }
        }
    }




    /// <summary>
    /// UI function that starts a DSP firmware update and shows progress in a popup; its input is
    /// enabled only while IOCardFirmwareUploader allows updates.
    /// </summary>
    internal sealed class IOFirmwareUpdateFunction : AssignerFunction
    {
        private readonly IOCardFirmwareUploader childPropStore;


        /// <summary>
        /// Input starts as Enabled and is corrected at once from UpdateReference, since any
        /// rootLock raised before these subscriptions would have been missed.
        /// </summary>
        public IOFirmwareUpdateFunction(IOCardFirmwareUploader childProperty)
            : base(
                "IODoUpdate",
                AssignerRegularity.Singles,
                0, // NoShift
                0, // NoShift
                DisplayAs.ProgressPopup,
                null,
                InputValidity.Enabled,
                OutputValidity.Enabled,
                DisplayUnits.None,
                LedColourType.None,
                true)
        {
            childPropStore = childProperty;

            // Watch for status messages
            childPropStore.rootNode += OnUpdateStarted;
            childPropStore.rootLock += OnUpdateEnabledChanged;

            #region Follow statuses

            UpdateInputValidity();

            #endregion
        }




        /// <summary>
        /// Input is Enabled exactly while UpdateReference is true, that is while the clock is
        /// within 0.01 of 96000.
        /// </summary>
        private void UpdateInputValidity()
        {
            SetInputValidity(
                (childPropStore.UpdateReference
                     ? InputValidity.Enabled // enabled
                     : InputValidity.Disabled), // disabled
                true); // suppress callback
        }




        // Child property status change handlers

        private void OnUpdateStarted(object sender, EventArgs e)
        {
            ShowProgress(new ProgressPopupValueEventArgs(true, string.Empty, 0, null));
        }




        private void OnUpdateEnabledChanged(object sender, EventArgs e)
        {
            UpdateInputValidity();
        }




        // AE callbacks

        public void ShowProgress(ProgressPopupValueEventArgs e)
        {
            SendToDisplays(e);
        }




        protected override void Input(ValueEventArgs e)
        {
            // Only an IntListValueEventArgs starts an update, and its list must hold at least four
            // ints (major version, minor version, card, local flag) or indexing throws. For
            // example {1, 3, 4, 1} requests major 1, minor 3, card value 4 cast to IOCard, and
            // local true because 1 is non-zero. Other value types are ignored, and the result of
            // UpdateFirmware is discarded.
            IntListValueEventArgs ileva = e as IntListValueEventArgs;
            if (ileva != null)
            {
                List<int> list = ileva.IntListValue;

                childPropStore.UpdateFirmware(
                    list[0],
                    list[1],
                    (IOCard)list[2],
                    list[3] != 0);
            }
        }
    }
}
