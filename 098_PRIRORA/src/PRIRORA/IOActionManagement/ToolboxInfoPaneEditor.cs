using System;
using PRIRORA.GpiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;

namespace PRIRORA.IOActionManagement
{
    /// <summary>
    /// This class is the action host for the <see cref="GpiInputAction"/>.
    /// </summary>
    /// <inheritdoc />
    internal sealed class ToolboxInfoPaneEditor
        : InputActionHost
    {
        /// <summary>
        /// Passed to every GPI destination this host creates, together with the port number.
        /// </summary>
        public const int wrapperToken = 12;

        private GpiSignalDest gpiSignalDest;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolboxInfoPaneEditor"/> class.
        /// </summary>
        /// <param name="index">The zero-based index of the GPI port.</param>
        /// <param name="fireHandler">The fire handler.</param>
        public ToolboxInfoPaneEditor(int index, InputAction.FireHandler fireHandler) : base(fireHandler)
        {
            // The zero-based index becomes index + 1 for the GPI destination; port 0 maps to 1.
            GpiSignalDest = new GpiSignalDest(index + 1, wrapperToken);
            GpiSignalDest.DetectedActivity += OnDetectedActivity;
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

        private GpiSignalDest GpiSignalDest
        {
            get { return gpiSignalDest; }
            set { gpiSignalDest = value; }
        }

        /// <summary>
        /// Gets the routing signal destination.
        /// </summary>
        /// <value>The GPI signal destination.</value>
        internal override ITriggerSignalDest RegisterAddin => GpiSignalDest;

        #endregion

        #region I/O-Logic

        /// <summary>
        /// Checks if the input action can process the given <see cref="InputActionEventArgs" />.
        /// </summary>
        /// <param name="actionSettings">The input action event arguments.</param>
        /// <returns><c>true</c> if the action can process the given <see cref="GpioInputActionEventArgs" />; otherwise, <c>false</c>.</returns>
        public override bool ProcessesSettings(InputActionEventArgs actionSettings)
        {
            // Only GPIO input settings are accepted; anything else, including null, gives false.
            return actionSettings is GpioInputActionEventArgs;
        }

        /// <summary>
        /// Handles the DetectedActivity event of the GpiSignalDest.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GpiInputEventArgs" /> instance containing the event data.</param>
        private void OnDetectedActivity(object sender, GpiInputEventArgs e)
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
                if (GpiSignalDest != null)
                {
                    // Unsubscribing first stops activity from arriving while the destination is
                    // released.
                    GpiSignalDest.DetectedActivity -= OnDetectedActivity;
                    GpiSignalDest.Dispose();
                    GpiSignalDest = null;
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
