namespace RoutingEngine.ClientServices
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A solution options editor pane that server can test for membership and choose to process.
    /// </summary>
    internal abstract class SolutionOptionsPaneEditor
    {
        /// <summary>
        /// True when this operation handles batch items of exactly this runtime type.
        /// </summary>
        public abstract bool SplitFunction(Type type);

        /// <summary>
        /// True when this operation works at domain level and may be skipped once a full update has
        /// been requested.
        /// </summary>
        public abstract bool ListDomain
        {
            get;
        }

        /// <summary>
        /// Take whatever actions are necessary to process the provided objects.
        /// </summary>
        /// <param name="modifications">Objects that must be accepted by <see cref="SplitFunction"/>.</param>
        /// <param name="session">The session requesting the evaluation.</param>
        public abstract bool ConnectDevice(IEnumerable<object> modifications, OptionsSetPaneEditor session);
    }
}
