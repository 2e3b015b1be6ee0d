namespace PRIRORA.DualDomainRouting
{
    using System;

    using PRIRORA.IONet;

    /// <summary>
    /// The signal flows extensions.
    /// </summary>
    public static class SignalFlowsExtensions
    {
        /// <summary>
        /// Returns the given <see cref="SignalFlows"/>' particular direction
        /// as plain English text.
        /// </summary>
        /// <param name="signalFlows">
        /// The <see cref="SignalFlows"/> whose direction is to be returned.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// <i>inputs</i> or <i>outputs</i>. 
        /// </returns>
        public static string DirectionAsString(this SignalFlows signalFlows)
        {
            // Only the two single directions map to text. Any other value throws rather than
            // producing a misleading message.
            switch (signalFlows)
            {
                case SignalFlows.Tx:
                    return "outputs";
                case SignalFlows.Rx:
                    return "inputs";
                default:
                    throw new ArgumentOutOfRangeException("Only " + SignalFlows.Tx + " and " + SignalFlows.Rx + " currently handled, received " + signalFlows + " instead.");
            }
        }
    }
}
