/*
 * Receives GPI states for a KVM card through a private Assigner function and applies them to this
 * 12-entry input block. The nested function keeps a reference to its owning block, and its Input
 * passes only GPIO collection events to OnStatesReceived. That method logs the states with the
 * function's regularity and regular, stores them as the last received states, then applies them.
 * ToString adds either that last collection or a note that nothing has arrived.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.GpiIO;
using PRIRORA.RoutingEngine.Provider;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.RoutingEngine.Natv;

namespace KvmCardProxy
{
	/// <summary>
	/// Represents the input (GPI consumer) of a KVM card.  GPI states received through an
	/// Assigner function are applied to this block.
	/// </summary>
	sealed class ReferenceServicePaneEditor : InputDriverBase
	{
		private static readonly SeverityTraceSource emulatorName =
			new SeverityTraceSource("KvmCardInputsDriver", System.Diagnostics.SourceLevels.Information);

        readonly GpiAssignerFunction assignerFunction;

        /// <summary>
        /// Stays null until the first collection is received; ToString checks for null to choose
        /// its message.
        /// </summary>
        GpioCollection lastReceivedGpiStates = null;

        /// <summary>
		/// Initializes a new instance of <see cref="ReferenceServicePaneEditor"/>.
		/// </summary>
		/// <param name="surfaceId"></param>
		public ReferenceServicePaneEditor(SurfaceId surfaceId) :
			base(12)
		{
            // Passing this as the owner lets the nested function call the private
            // OnStatesReceived. As for outputs, physical surfaces map to GpInput and any other
            // mode to GpInputVirtual, with the connection index as the regular.
            this.assignerFunction = new GpiAssignerFunction(this, "KvmCardInputsDriver",
                surfaceId.ConnectivityMode == ConnectivityMode.Physical ? AssignerRegularity.GpInput : AssignerRegularity.GpInputVirtual,
                surfaceId.ConnectionIndex, 0);
		}


		/// <summary>
		/// Gets the index of this GPI block within the card.
		/// </summary>
		public override int Index
		{
			get { return 1; }
		}

        private GpioCollection LastReceivedGpiStates
        {
            get
            {
                return this.lastReceivedGpiStates;
            }

            set
            {
                this.lastReceivedGpiStates = value;
            }
        }

        private void OnStatesReceived(GpioCollection states)
        {
            var regularity = assignerFunction.Regularity;
            var regular = assignerFunction.Regular;
            emulatorName.TraceInformation(string.Format("Received GPI Input data from KVM ({0}, {1}) {2}", regularity, regular, states));
            // The states are stored before ApplyStates, so ToString shows them even if applying
            // them throws.
            LastReceivedGpiStates = states;
            ApplyStates(states);
        }

        public override string ToString()
        {
            string str = base.ToString();
            if (LastReceivedGpiStates == null)
            {
                str += "(No GPI input states received from card.)";
            }
            else
            {
                str += "(Last RX: " + LastReceivedGpiStates + ")";
            }
            return str;
        }
        private class GpiAssignerFunction : AssignerFunction
        {
            private readonly ReferenceServicePaneEditor owner;

            public GpiAssignerFunction(ReferenceServicePaneEditor owner
                , string name, AssignerRegularity regularity, int regular, int offset)
                : base(name, regularity, regular, offset, DisplayAs.None, null, InputValidity.Event, OutputValidity.Event,
                    DisplayUnits.Number, LedColourType.DoubleLEDs, true)
            {
                this.owner = owner;
            }

            protected override void Input(ValueEventArgs e)
            {
                // Event arguments of any other type are ignored, and the block's states stay
                // unchanged.
                if (e is GpioCollectionValueEventArgs args)
                {
                    owner.OnStatesReceived(args.GpioCollection);
                }
            }
        }
    }
}
