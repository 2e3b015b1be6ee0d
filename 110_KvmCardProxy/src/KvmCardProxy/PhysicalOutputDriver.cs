/*
 * Sends the base output driver's GPO states to the card through a nested assigner function and
 * remembers what it sent. When UpdateHardware is called, it logs the function's regularity and
 * regular number with the states, then pushes them to displays as a GpioCollection event. It then
 * records a copy in lastSentStates for ToString. OutputsFunction declares writeable-function input
 * validity but discards incoming values.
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
    internal sealed class PhysicalOutputDriver : OutputDriverBase
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("KvmCardOutputsDriver", SourceLevels.Information);
        private readonly OutputsFunction function;
        private GpioCollection lastSentStates;
        public PhysicalOutputDriver(SurfaceId surfaceId)
            : base(12)
        {
            // Uses the same KVM_CARD_INPUTS regularity pair as the input driver, also selected by
            // whether the surface is networked.
            function = new OutputsFunction("KvmCardOutputsDriver", surfaceId.ConnectivityMode == ConnectivityMode.Network ? AssignerRegularity.KVM_CARD_INPUTS_SECURE : AssignerRegularity.KVM_CARD_INPUTS_INSECURE, surfaceId.ConnectionIndex, 0);
        }

        public override int Index => 1;

        protected override void UpdateHardware()
        {
            var regularity = this.function.Regularity;
            var regular = this.function.Regular;
            trace.TraceInformation(string.Format("Updating KVM card ({0}, {1}) GPO states with {2}", regularity, regular, States));
            this.function.SendStates(States);
            // The record is a new collection built from a fresh list of States.GpioList, taken
            // after the send.
            lastSentStates = new GpioCollection(States.GpioList.ToList<Gpio>());
        }

        public override string ToString()
        {
            string str = base.ToString();

            // The field stays null until UpdateHardware has run once.
            if (lastSentStates == null)
            {
                str += "(No states sent to card)";
            }
            else
            {
                str += "(Last TX " + lastSentStates?.ToString() + ")";
            }

            return str;
        }

        private class OutputsFunction : AssignerFunction
        {
            public OutputsFunction(string name, AssignerRegularity regularity, int regular, int subRegular)
                : base(name, regularity, regular, subRegular, DisplayAs.DEFAULT, null, InputValidity.WRITEABLE_FUNCTION, OutputValidity.ANY, DisplayUnits.AUTO, LedColourType.DEFAULT, true)
            {
            }

            public void SendStates(GpioCollection states)
            {
                base.SendToDisplays(new GpioCollectionValueEventArgs(states));
            }

            /// <summary>
            /// Empty on purpose: values arriving for this function are dropped, since this function
            /// is used only for sending.
            /// </summary>
            protected override void Input(ValueEventArgs e)
            {
            }
        }
    }
}
