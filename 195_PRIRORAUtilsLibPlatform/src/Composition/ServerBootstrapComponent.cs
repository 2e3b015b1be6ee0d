using System.Diagnostics;

namespace PRIRORA.UtilsLib.Platform.Composition
{
    /// <summary>
    /// This class is a named marker for discovery by MEF of IServerBootstrapComponent exports.
    /// </summary>
    public abstract class ServerBootstrapComponent : IServerBootstrapComponent
    {
        /// <summary>
        /// Trace IServerBootstrapComponent being created.
        /// </summary>
        protected ServerBootstrapComponent()
        {
            // Tracing runs in the base constructor, before the derived constructor body.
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
    
    /// <summary>
    /// Extension methods for the service composition IServerBootstrapComponent
    /// </summary>
    public static class ServerBootstrapComponentExtensions
    {
        /// <summary>
        /// The default trace for the IServerBootstrapComponent component
        /// </summary>
        public static readonly TraceSource Trace = new TraceSource("PRIRORA.UtilsLib.Composition.ServerBootstrapComponent", SourceLevels.Information);

        /// <summary>
        /// Traces the type of the instantiated IServerBootstrapComponent extension and the type name the instantiated IServerBootstrapComponent
        /// was subscribed to.
        /// </summary>
        /// <param name="serverBootstrapComponent">The instantiated IServerBootstrapComponent</param>
        public static void TraceConstructionExtension(this IServerBootstrapComponent serverBootstrapComponent)
        {
            Trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("IServerBootstrapComponent implemented by {0} now composing.", serverBootstrapComponent.GetType()));
        }

        /// <summary>
        /// Traces the type of the instantiated IServerEarlyBootstrapComponent extension and the type name the instantiated IServerEarlyBootstrapComponent
        /// was subscribed to.
        /// </summary>
        /// <param name="serverBootstrapComponent">The instantiated IServerEarlyBootstrapComponent</param>
        public static void TraceConstructionExtension(this IServerEarlyBootstrapComponent serverBootstrapComponent)
        {
            Trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("IServerEarlyBootstrapComponent implemented by {0} now composing.", serverBootstrapComponent.GetType()));
        }
    }
}
