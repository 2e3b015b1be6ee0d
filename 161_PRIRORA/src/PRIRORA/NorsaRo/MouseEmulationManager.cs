/*
 * Creates the mouse emulation manager, which builds a scroll assigner function and gives it
 * SendMouseState as a callback. Each mouse state that reaches the callback is traced and then
 * passed to the injected device emulator.
 */
namespace PRIRORA.NorsaRo
{
    using System.Diagnostics;
    using Severity;
    using UtilsLib;

    /// <summary>
    /// Manager for the mouse emulation
    /// </summary>
    public class MouseEmulationManager
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("MouseEmulationManager", SourceLevels.Warning);

        private static MouseEmulationManager theMouseEmulationManager;

        private readonly IManagesMouseEmulator emulationManger;
        private readonly MouseScrollAssignerFunction mouseScrollAssignerFunction;

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseEmulationManager"/> class
        /// </summary>
        /// <param name="emulationManger">The manager that emulates the mouse</param>
        public MouseEmulationManager(IManagesMouseEmulator emulationManger)
        {
            // The static field is assigned further down, so this check flags the creation of a
            // second manager.
            PriroraAssert.Assert(theMouseEmulationManager == null, "MouseEmulationManager: only a single instance may be created");
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Creating MouseEmulationManager");
            theMouseEmulationManager = this;
            this.emulationManger = emulationManger;
            // Passing SendMouseState routes each scroll input from the assigner function through
            // this manager to emulationManger.
            this.mouseScrollAssignerFunction = new MouseScrollAssignerFunction(SendMouseState);
        }
        
        private void SendMouseState(PriroraDeviceMouseState mouseState)
        {
            // MouseScrollAssignerFunction builds a new state for every scroll input, so a null
            // state here means some other caller passed one in.
            PriroraAssert.Assert(mouseState != null, "MouseEmulationManager: attempting to send null mouse state");
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("Sending {0}", mouseState));
            this.emulationManger.SendMouseStateToDevice(mouseState);
        }
    }
}
