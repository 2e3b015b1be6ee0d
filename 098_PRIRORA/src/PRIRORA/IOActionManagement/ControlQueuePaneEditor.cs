using System;
using PRIRORA.MidiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;
using PRIRORA.TalbeVik.TimecodeLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.IOActionManagement
{
    /// <summary>
    /// This class is the action host for the <see cref="MidiInputAction"/>.
    /// </summary>
    /// <inheritdoc />
    internal sealed class ControlQueuePaneEditor : InputActionHost
    {

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlQueuePaneEditor"/> class.
        /// </summary>
        /// <param name="index">The zero-based index of the MIDI port.</param>
        /// <param name="fireHandler">The fire handler.</param>
        public ControlQueuePaneEditor(int index, InputAction.FireHandler fireHandler) : base(fireHandler)
        {
            // The host takes a zero-based index while the MIDI destination is built with index +
            // 1; port 0 maps to 1.
            MidiSignalDest = new MidiSignalDest(index + 1);
            MidiSignalDest.DetectedMessage += OnDetectedMessage;
        }

        #endregion

        #region Properties

        /// <summary>
        /// True if routable.
        /// </summary>
        /// <inheritdoc />
        public override bool IsRoutable
        {
            get { return true; }
        }

        private MidiSignalDest MidiSignalDest { get; set; }

        /// <summary>
        /// Gets the routing signal destination.
        /// </summary>
        /// <value>The MIDI signal destination.</value>
        internal override ITriggerSignalDest RegisterAddin => MidiSignalDest;

        #endregion

        #region I/O-Logic


        /// <summary>
        /// Checks if the input action can process the given <see cref="InputActionEventArgs" />.
        /// </summary>
        /// <param name="actionSettings">The input action event arguments.</param>
        /// <returns><c>true</c> if the settings are <see cref="MidiInputActionEventArgs" />; otherwise, <c>false</c>.</returns>
        public override bool ProcessesSettings(InputActionEventArgs actionSettings)
        {
            // Only MIDI input settings are accepted; anything else, including null, gives false.
            return actionSettings is MidiInputActionEventArgs;
        }

        private void OnDetectedMessage(object sender, MidiInputEventArgs e)
        {
            ProcessActivity(e);
        }

        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // On the finalizer path the managed destination is left alone; only the base class
                // cleans up.
                if (!disposing)
                {
                    return;
                }
                if (MidiSignalDest != null)
                {
                    // Unsubscribing before Dispose keeps late messages from reaching a host being
                    // torn down.
                    MidiSignalDest.DetectedMessage -= OnDetectedMessage;
                    MidiSignalDest.Dispose();
                    MidiSignalDest = null;
                }
            }
            finally
            {
                // The base cleanup runs even if releasing the destination throws.
                base.Dispose(disposing);
            }
        }

        #endregion
    }

}
