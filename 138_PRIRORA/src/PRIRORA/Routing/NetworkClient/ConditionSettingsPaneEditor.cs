/*
 * Receives a value event, checks that it carries routing configuration data, and passes it first
 * to subscribers of ValueEvent and then to the displays.
 */
namespace PRIRORA.Routing.NetworkClient
{
    using System;
    using AssignerLib;
    using IONet;
    using NetworkTypes;

    internal sealed class ConditionSettingsPaneEditor : AssignerFunction
    {
        public ConditionSettingsPaneEditor(string valuesDisposed)
            : base(valuesDisposed, AssignerRegularity.NonVolatile, 0, 0, DisplayAs.Ascii, null, InputValidity.Numbers,
                OutputValidity.Numbers, DisplayUnits.Volts, default(LedColourType), true)
        {
        }

        protected override void Input(ValueEventArgs e)
        {
            var argsRouting = e as RoutingConfigValueEventArgs;
            // Any other argument type fails at once with ArgumentException instead of being passed
            // on.
            if (argsRouting == null)
            {
                throw new ArgumentException("Expected RoutingConfigValueEventArgs args", nameof(e));
            }

            // Subscribers are notified before the displays are updated.
            OnValueEvent(argsRouting);
            SendToDisplays(argsRouting);
        }

        public event EventHandler<RoutingConfigValueEventArgs> ValueEvent;

        private void OnValueEvent(RoutingConfigValueEventArgs args)
        {
            // Copying the delegate to a local first means an unsubscribe between the null check
            // and the call cannot cause a null reference.
            EventHandler<RoutingConfigValueEventArgs> handler = ValueEvent;
            handler?.Invoke(this, args);
        }
    }
}
