/*
 * Three assigner controls link the KVM card manager to the assigner network. One receives
 * KvmFunctions values and passes each one to KvmCardManager.SetKvmFunction. The other two only
 * send: one publishes the latest KvmDisplayConnections value, and the other publishes a list
 * holding the local card's serial and this machine's surface id. Both sending controls hold back
 * output until Prepare has been called, then send at once and again whenever their data changes.
 * Neither sending control acts on incoming values.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.KvmCard;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace KvmCard
{
    /// <summary>
    /// This class receives the Kvm function from an AssignerControl on the Client.
    /// </summary>
    internal class KvmFunctionAssignerControl : AssignerControl
    {
        private const int TraceId = 0;

        /// <summary>
        /// Receives every decoded function; it is the manager that builds this control in its own
        /// constructor.
        /// </summary>
        readonly KvmCardManager manager;
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("KvmFunctionAssignerControl", SourceLevels.Information);

        public KvmFunctionAssignerControl(KvmCardManager manager) : base("Kvm Function", AssignerRegularity.Boolean, AssignerRegularityHelper.Min(AssignerRegularity.Boolean))
        {
            this.manager = manager;
        }

        public override void Display(ValueEventArgs e)
        {
            // Values of any other type fall through to the error trace and are dropped, so the
            // card's function stays unchanged.
            EnumValueEventArgs<KvmFunctions> kvmMsg = e as EnumValueEventArgs<KvmFunctions>;

            if (kvmMsg != null)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, TraceId, "Sending value {0} to the KVM", kvmMsg.EnumValue);
                manager.SetKvmFunction(kvmMsg.EnumValue);
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Error, TraceId, "Expected a KvmFunctions Enum");
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            // We only accept values, no need to tell anyone we are here
        }
    }

    /// <summary>
    /// This class sends connected inputs to clients
    /// </summary>
    internal class KvmConnectionAssignerControl : AssignerControl
    {
        private bool prepared;
        /// <summary>
        /// Null until SetConnectedDisplays is first called; only the latest value is kept, so
        /// updates that arrive before Prepare collapse into a single send.
        /// </summary>
        private KvmDisplayConnections? connectedDisplays;

        public KvmConnectionAssignerControl() : base("Kvm Connection Control", AssignerRegularity.Boolean, AssignerRegularityHelper.Min(AssignerRegularity.Boolean))
        {
        }

        public override void Display(ValueEventArgs e)
        {
        }

        public override void Prepare(PrepareEventArgs e)
        {
            // Once set, prepared stays true, so every later SetConnectedDisplays sends
            // immediately.
            prepared = true;
            SendConnections();
        }

        private void SendConnections()
        {
            if (connectedDisplays != null)
                Send(new EnumValueEventArgs<KvmDisplayConnections>(connectedDisplays.Value));
        }

        public void SetConnectedDisplays(KvmDisplayConnections newConnectedDisplays)
        {
            connectedDisplays = newConnectedDisplays;
            if (prepared)
                SendConnections();
        }
    }

    internal class KvmCardInformationAssignerControl : AssignerControl
    {
        private bool prepared;

        public KvmCardInformationAssignerControl() : base("Kvm Card Information", AssignerRegularity.Boolean, AssignerRegularityHelper.Min(AssignerRegularity.Boolean))
        {
            // A surface id change resends the card list because each entry carries the surface id;
            // before Prepare the send does nothing.
            NetworkConnectionManager.Instance.SurfaceIdChanged += InstanceOnSurfaceIdChanged;
        }

        void InstanceOnSurfaceIdChanged(object sender, EventArgs ee)
        {
            SendKvmCardInformation();
        }

        public override void Display(ValueEventArgs e)
        {
        }

        public override void Prepare(PrepareEventArgs e)
        {
            prepared = true;
            SendKvmCardInformation();
        }

        public void SendKvmCardInformation()
        {
            SurfaceId? surfaceId = NetworkConnectionManager.Instance.GetSurfaceId();

            // Nothing is sent until Prepare has run and this machine has a surface id.
            if (prepared && surfaceId != null)
            {
                List<KvmCardValueEventArgs> cards = new List<KvmCardValueEventArgs>();

                PRIRORA.KvmCard.KvmCard card = Singleton<KvmCardManager>.Instance.GetKvmCard();

                if (card != null)
                {
                    // The list holds at most this one card, paired with the local surface id
                    // narrowed to short.
                    cards.Add(new KvmCardValueEventArgs(card.Serial, (short)surfaceId.Value));
                }

                // When no card has been detected the list goes out empty, so receivers still get
                // an answer.
                Send(new KvmCardListValueEventArgs() { KvmCardList = cards });
            }
        }
    }
}
