/*
 * Stores an output's selected input route and sends it to the DSP connections as a message holding
 * the connected slot index and then the route. Route writes, SaveConfig and the resend after a
 * connection change all hold routeLock, so a new value and its message go out together.
 */
using System;
using Sev = PRIRORA.Severity;
using PRIRORA.AudioEngineLib;
using PRIRORA.DspIO;

namespace AudioEngine
{
	internal sealed class RoutedCoreOutput : CoreOutput
	{
		private readonly DspConnections connections;
		private readonly Object routeLock = new Object();
    private int inputRoute = FixedRoutes.SILENCE;
    internal RoutedCoreOutput(DspConnections connections, int slotIndex) :
      base(slotIndex)
    {
      this.connections = connections;
      Connect(slotIndex);
    }

		public override int InputRoute
		{
			get
			{
				return inputRoute;
			}
			// While unconnected, SendInputRoute sends nothing, but the value is still stored. It
			// is sent again on the next connection-configuration change unless it is silence.
			protected set
			{
				lock (this.routeLock)
				{
					this.inputRoute = value;
					SendInputRoute(this.connections);
				}
			}
		}

		public override bool ResetInputRoute()
		{
      InputRoute = FixedRoutes.SILENCE;
			return true;
		}

		private void SendInputRoute(ISendsToConnections connections)
		{
			if (!IsConnected)
				return;

      TxMessage msg = TxMessage.Allocate(102, 128);
			msg.AddInt(ConnectedSlotIndex);
			msg.AddInt(this.inputRoute);
			connections.SendMessage(msg, false);
		}

		public void SaveConfig(ISendsToConnections connections)
		{
			lock (this.routeLock)
			{
				SendInputRoute(connections);
			}
		}

		protected override void HandleConnectionConfigurationChanged()
		{
			base.HandleConnectionConfigurationChanged();
			lock (this.routeLock)
			{
				if (IsConnected && this.inputRoute != FixedRoutes.SILENCE)
					SendInputRoute(connections);
			}
		}
	}
}
