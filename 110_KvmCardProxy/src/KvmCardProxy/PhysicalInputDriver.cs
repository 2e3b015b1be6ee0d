/*
 * Receives GPI states from the card through a nested assigner function and applies them to the
 * base input driver, keeping the latest set for its string form. InputsFunction holds a
 * back-reference to the driver, and its Input override forwards only GpioCollection payloads to
 * OnGpiStatesReceived. That method logs the function's regularity and regular number, stores the
 * states, then calls ApplyStates.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.GpiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.Severity;

namespace KvmCardProxy
{
    internal sealed class PhysicalInputDriver : InputDriverBase
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("KvmCardInputsDriver", SourceLevels.Information);
        private readonly InputsFunction function;
        private GpioCollection lastReceivedGpiStates;
        /// <summary>
        /// Passes this instance into the function, which is how the function's input callbacks
        /// reach OnGpiStatesReceived.
        /// </summary>
        public PhysicalInputDriver(SurfaceId surfaceId)
            : base(12)
        {
            // The function's regularity depends on whether the surface is networked; the
            // connection index becomes the regular number and the sub-regular is 0.
            function = new InputsFunction(this, "KvmCardInputsDriver", surfaceId.ConnectivityMode == ConnectivityMode.Network ? AssignerRegularity.KVM_CARD_INPUTS_SECURE : AssignerRegularity.KVM_CARD_INPUTS_INSECURE, surfaceId.ConnectionIndex, 0);
        }

        public override int Index => 1;

        private GpioCollection LastReceivedGpiStates
        {
            get => lastReceivedGpiStates;
            set => lastReceivedGpiStates = value;
        }

        /// <summary>
        /// The states are stored before ApplyStates runs, so ToString shows the newest received set
        /// from that point on.
        /// </summary>
        private void OnGpiStatesReceived(GpioCollection states)
        {
            var regularity = this.function.Regularity;
            var regular = this.function.Regular;
            trace.TraceInformation(string.Format("Received GPI Input data from KVM ({0}, {1}) {2}", regularity, regular, states));
            LastReceivedGpiStates = states;
            ApplyStates(states);
        }

        public override string ToString()
        {
            string str = base.ToString();

            // The field stays null until the first GPI payload arrives, so before that the string
            // carries a note instead of states.
            if (LastReceivedGpiStates == null)
            {
                str += "(No GPI input states received from card.)";
            }
            else
            {
                str += "(Last RX: " + LastReceivedGpiStates?.ToString() + ")";
            }

            return str;
        }

        private class InputsFunction : AssignerFunction
        {
            private readonly PhysicalInputDriver driver;
            public InputsFunction(PhysicalInputDriver driver, string name, AssignerRegularity regularity, int regular, int subRegular)
                : base(name, regularity, regular, subRegular, DisplayAs.DEFAULT, null, InputValidity.ANY, OutputValidity.ANY, DisplayUnits.AUTO, LedColourType.DEFAULT, true)
            {
                this.driver = driver;
            }

            protected override void Input(ValueEventArgs e)
            {
                // Any event that is not a GpioCollectionValueEventArgs is ignored, leaving the
                // stored and applied states unchanged.
                var gpios = e as GpioCollectionValueEventArgs;
                if (gpios != null)
                {
                    this.driver.OnGpiStatesReceived(gpios.GpioCollection);
                }
            }
        }
    }
}
