using System;
using PRIRORA.MidiIO;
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
    /// This class is the action host for the <see cref="MidiOutputAction"/>.
    /// </summary>
    /// <inheritdoc />
    internal sealed class WindowEventArgsPaneEditor : OutputActionHost
    {

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowEventArgsPaneEditor" /> class.
        /// </summary>
        /// <param name="index">The zero-based index of the MIDI port.</param>
        public WindowEventArgsPaneEditor(int index) 
            => MidiSignalSource = new MidiSignalSource(index + 1);

        #endregion

        #region Properties

        /// <summary>
        /// True if routable.
        /// </summary>
        /// <inheritdoc />
        public override bool IsRoutable => true;

        /// <summary>
        /// Set to null on dispose; later calls that use it see null.
        /// </summary>
        private MidiSignalSource MidiSignalSource { get; set; }

        /// <summary>
        /// Gets the routing signal source.
        /// </summary>
        /// <value>The MIDI signal source.</value>
        internal override ITriggerSignalSource ViewMemory => MidiSignalSource;

        #endregion

        #region I/O-Logic

        /// <summary>
        /// Applies the output action to its corresponding signal source.
        /// </summary>
        /// <param name="actionSettings">The output action event arguments.</param>
        protected override void ApplyActionToOutput(OutputActionEventArgs actionSettings)
        {
            // Settings of another type cast to null and are passed on as null.
            var midiOutputActionEventArgs = actionSettings as MidiOutputActionEventArgs;
            // The null check covers a host already disposed, after which output does nothing.
            MidiSignalSource?.GenerateOutput(midiOutputActionEventArgs);
        }


        /// <summary>
        /// Checks if the output action can process the given <see cref="MidiOutputActionEventArgs" />.
        /// </summary>
        /// <param name="actionSettings">The output action event arguments.</param>
        /// <returns>
        ///   <c>true</c> if this instance can process the specified output action event arguments; otherwise, <c>false</c>.
        /// </returns>
        public override bool ProcessesSettings(OutputActionEventArgs actionSettings)
        {
            return actionSettings is MidiOutputActionEventArgs;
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
                // On the finalizer path the managed source is left alone; only the base class
                // cleans up.
                if (!disposing)
                {
                    return;
                }
                if (MidiSignalSource != null)
                {
                    MidiSignalSource.Dispose();
                    MidiSignalSource = null;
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
