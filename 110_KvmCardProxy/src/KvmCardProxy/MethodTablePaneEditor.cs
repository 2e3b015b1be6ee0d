/*
 * Passes the GPO states of a KVM card on to displays through a private Assigner function and
 * remembers what it last sent. The constructor sets up that function from the surface ID, and
 * UpdateHardware sends the current States through it and records them. ToString adds that record
 * to the base description. The nested function's Input is empty, so this block only sends and
 * never reacts to incoming values.
 */
using System;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.RoutingEngine.Natv;
using PRIRORA.GpiIO;

namespace KvmCardProxy
{
	/// <summary>
	/// Represents the output (GPO subscriber) of a KVM card.  GPO states are sent on through
	/// an Assigner function.
	/// </summary>
	sealed class MethodTablePaneEditor : OutputDriverBase
	{
		private static readonly SeverityTraceSource emulatorName =
			new SeverityTraceSource("KvmCardOutputsDriver", System.Diagnostics.SourceLevels.Information);

        readonly GpoAssignerFunction assignerFunction;
        /// <summary>
        /// Stays null until UpdateHardware first runs; ToString uses null to report that nothing
        /// has been sent yet.
        /// </summary>
        GpioCollection lastSentGpoStates = null;
        /// <summary>
		/// Initializes a new instance of <see cref="MethodTablePaneEditor"/>.
		/// </summary>
		/// <param name="surfaceId"></param>
        public MethodTablePaneEditor(SurfaceId surfaceId)
			: base(12)
		{
            // Physical surfaces use GpInput and all others GpInputVirtual, with the connection
            // index as the regular and offset 0; for example, a physical surface with index 3
            // gives (GpInput, 3).
            this.assignerFunction = new GpoAssignerFunction("KvmCardOutputsDriver",
                surfaceId.ConnectivityMode == ConnectivityMode.Physical ? AssignerRegularity.GpInput : AssignerRegularity.GpInputVirtual,
                surfaceId.ConnectionIndex, 0);
		}


		/// <summary>
		/// Gets the index of this GPO block within the card.
		/// </summary>
		public override int Index
		{
			get { return 1; }
		}

        protected override void UpdateHardware()
        {
            var regularity = assignerFunction.Regularity;
            var regular = assignerFunction.Regular;
            emulatorName.TraceInformation(string.Format("Updating KVM card ({0}, {1}) GPO states with {2}", regularity, regular, States));
            assignerFunction.SendStates(States);
            // The record is built from a new list of the entries in States, taken after they were
            // sent.
            this.lastSentGpoStates = new GpioCollection(this.States.GpioList.ToList());
        }
        public override string ToString()
        {
            string str = base.ToString();
            if (lastSentGpoStates == null)
            {
                str += "(No states sent to card)";
            }
            else
            {
                str += "(Last TX " + lastSentGpoStates + ")";
            }
            return str;

        }
        private class GpoAssignerFunction : AssignerFunction
        {
            public GpoAssignerFunction(string name, AssignerRegularity regularity, int regular, int offset)
                : base(name, regularity, regular, offset, DisplayAs.None, null, InputValidity.Value, OutputValidity.Event,
                    DisplayUnits.Number, LedColourType.DoubleLEDs, true)
            {
            }

            public void SendStates(GpioCollection states)
            {
                SendToDisplays(new GpioCollectionValueEventArgs(states));
            }

            /// <summary>
            /// Values entered on this function are discarded.
            /// </summary>
            protected override void Input(ValueEventArgs e)
            {
            }
        }
    }
}
