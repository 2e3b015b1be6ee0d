using System;
using PRIRORA.GpiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.IOActionManagement
{
    /// <summary>
    /// This class is the action host for the <see cref="GpiOutputAction"/>.
    /// </summary>
    /// <inheritdoc />
    internal sealed class ToolbarEditorPaneEditor :
        OutputActionHost
    {
        /// <summary>
        /// Passed to every GPI source this host creates, together with the port number.
        /// </summary>
        public const int wrapperToken = 12;

        private GpiSignalSource gpiSignalSource;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolbarEditorPaneEditor"/> class.
        /// </summary>
        /// <param name="index">The zero-based index of the GPI port.</param>
        public ToolbarEditorPaneEditor(int index) => GpiSignalSource = new GpiSignalSource(index + 1, wrapperToken);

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

        private GpiSignalSource GpiSignalSource
        {
            get { return gpiSignalSource; }
            set { gpiSignalSource = value; }
        }

        /// <summary>
        /// Gets the routing signal source.
        /// </summary>
        /// <value>The GPI signal source.</value>
        internal override ITriggerSignalSource ViewMemory => GpiSignalSource;

        #endregion

        #region I/O-Logic


        /// <summary>
        /// Applies the output action to its corresponding signal source.
        /// </summary>
        /// <param name="actionSettings">The output action event arguments.</param>
        protected override void ApplyActionToOutput(OutputActionEventArgs actionSettings)
        {
            var outputActionEventArgs = actionSettings as GpioOutputActionEventArgs;
            // The null check covers only a disposed source; settings of another type cast to null
            // and the Message access then throws.
            GpiSignalSource?.GenerateOutput(outputActionEventArgs.Message);
        }

        /// <summary>
        /// Checks if the output action can process the given <see cref="OutputActionEventArgs" />.
        /// </summary>
        /// <param name="actionSettings">The output action event arguments.</param>
        /// <returns><c>true</c> if the action can process the given <see cref="GpioOutputActionEventArgs" />; otherwise, <c>false</c>.</returns>
        public override bool ProcessesSettings(OutputActionEventArgs actionSettings)
        {
            return actionSettings is GpioOutputActionEventArgs;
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
                if (!disposing)
                {
                    // On the finalizer path the managed source is left alone; only the base class
                    // cleans up.
                    return;
                }
                if (GpiSignalSource != null)
                {
                    GpiSignalSource.Dispose();
                    GpiSignalSource = null;
                }
            }
            finally
            {
                // The base cleanup runs even if releasing the source throws.
                base.Dispose(disposing);
            }
        }

        #endregion
    }

}
