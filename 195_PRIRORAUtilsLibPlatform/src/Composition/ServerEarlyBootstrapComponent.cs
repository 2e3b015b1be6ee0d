using System.ComponentModel.Composition;

namespace PRIRORA.UtilsLib.Platform.Composition
{
    /// <summary>
    /// This class is a named marker for discovery by MEF of IServerEarlyBootstrapComponent exports.
    /// </summary>
    public abstract class ServerEarlyBootstrapComponent : IServerEarlyBootstrapComponent
    {
        /// <summary>
        /// Trace IServerEarlyBootstrapComponent being created.
        /// </summary>
        protected ServerEarlyBootstrapComponent()
        {
            // Tracing from the base constructor records each export as MEF creates it, which shows
            // startup order.
            TraceConstruction();
        }

        /// <summary>
        /// Traces when this class is being constructed for debugging and startup order problems.
        /// </summary>
        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }
    }
}
