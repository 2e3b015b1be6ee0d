using System;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.Routing.NetworkClient;

namespace Routing.NetworkClient
{
    /// <summary>
    /// Sub-function for the routing client's configuration.
    ///
    /// Publishes RoutingConfigValueEventArgs.
    /// </summary>
    internal sealed class RoutingConfigAssignerFunction : AssignerFunction
    {
        #region Events
        /// <summary>
        /// Raised when a routing configuration is received, with the
        /// <see cref="RoutingConfigValueEventArgs"/>.
        /// </summary>
        public event EventHandler<RoutingConfigValueEventArgs> RoutingConfigChanged;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// Creates the routing configuration sub-function.
        /// </summary>
        /// <param name="id">Function ID</param>
        public RoutingConfigAssignerFunction(string id)
            : base(id, AssignerRegularity.Always, 0, 0, DisplayAs.Values, null, InputValidity.Enabled, OutputValidity.NotApplicable, DisplayUnits.Small,
                LedColourType.Standard, true)
        {
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Accepts <see cref="RoutingConfigValueEventArgs"/>,
        /// routing configuration updates in the form.
        /// </summary>
        /// <param name="e">The routing configuration arguments.</param>
        /// <seealso cref="RoutingConfigValueEventArgs"/>
        protected override void Input(ValueEventArgs e)
        {
            // Any other argument type is rejected, so displays and handlers only ever see routing
            // configuration.
            var routing = e as RoutingConfigValueEventArgs;
            if (routing == null)
            {
                throw new ArgumentException("Expected RoutingConfigValueEventArgs args", "e");
            }

            // Handlers are raised before the displays are updated, so the auto-routing function
            // receives the subjects first.
            this.OnRoutingConfigChanged(routing);

            this.SendToDisplays(routing);
        }
        #endregion
        private void OnRoutingConfigChanged(RoutingConfigValueEventArgs e)
        {
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot cause a null call.
            var handler = this.RoutingConfigChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
