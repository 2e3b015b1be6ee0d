/*
 * Throttles and deduplicates values sent to a RedNet control/monitoring device for one command,
 * optionally on one channel. RequestSetState stores the wanted value and sends it at once unless
 * throttling is asked while the delay task from the last send is still running. In that case
 * OnThrottleElapsed sends whatever value was requested last once the delay ends. SetReceivedState
 * records values reported by the device, and whichever of sent or received is newer counts as the
 * device's current state.
 */
namespace RedNetStageBox.Driver
{
	using System;
	using System.Threading.Tasks;

	using PRIRORA.DraneNo.IODevice;
	using PRIRORA.DanteRedNetVendor.Device;
	using static PRIRORA.DanteRedNetVendor.Implementation.Constants;

	using PRIRORA.UtilsLib;

	internal class RedNetConMonValueManager : IConMonValueManager
	{
		private readonly RedNetConMonDevice conMonDevice;
		
		private readonly Command command;

		private readonly byte? channel;
		
		private Task throttleTask;
		private ulong lastSentTicks;
		private object lastSentState;

		private ulong lastReceivedTicks;
		private object lastReceivedState;

		private object requestedState;
		private bool requestPending;

		internal RedNetConMonValueManager(Command command, RedNetConMonDevice conMonDevice, 
			byte? channel = null)
		{
			this.conMonDevice = conMonDevice;
			this.command = command;
			this.channel = channel;
		}

		private const int ThrottleDelayMilliseconds = 256;

		int? IConMonValueManager.LastRequestThreadId => null;

		int? IConMonValueManager.ReceivedStateDependencyThreadId => null;

		/// <summary>
		/// A request counts as pending until it is sent or the device is found to hold it already.
		/// </summary>
		private bool HasPendingRequest => this.requestPending;

		/// <summary>
		/// A tick count of zero means nothing has been sent yet; HasReceived uses the same rule.
		/// </summary>
		private bool HasSent => lastSentTicks != 0;

		private bool HasReceived => lastReceivedTicks != 0;

		private object CurrentDeviceState
		{
			get
			{
				if (HasSent && HasReceived)
				{
					// The newer record wins, and equal ticks favour the received value.
					if (lastSentTicks > lastReceivedTicks)
					{
						return lastSentState;
					}

					return lastReceivedState;
				}

				if (HasSent)
				{
					return lastSentState;
				}

				if (HasReceived)
				{
					return lastReceivedState;
				}

				return null;
			}
		}

		private short ToDeviceValue(object value)
		{
			// Floats are capped at the upper bound, then truncated, so 70.6 gives 70.
			if (value is float maximum)
			{
				return (short)Math.Min(short.MaxValue, maximum);
			}

			if (value is bool b)
			{
				return b ? (short)1 : (short)0;
			}

			return 0;
		}

		private byte ToChannelValue(object value)
		{
			if (value is float maximum)
			{
				// A float of 300 is capped to 255 before the cast.
				return (byte)Math.Min(byte.MaxValue, maximum);
			}

			if (value is bool b)
			{
				return b ? (byte)1 : (byte)0;
			}

			return 0;
		}

		bool IConMonValueManager.GetLastReceivedState<T>(out T state)
		{
			if (HasReceived)
			{
				if (lastReceivedState is T m)
				{
					state = m;
					return true;
				}
			}

			state = default(T);
			return false;
		}
		
		private void SendPendingState()
		{
			var value = requestedState;

			// When a value equal to CurrentDeviceState is requested, nothing is sent and the
			// request is only cleared.
			if (HasPendingRequest && !value.Equals(CurrentDeviceState))
			{
				if (channel != null)
				{
					conMonDevice.SendChannelCommand(command, channel.Value, ToChannelValue(requestedState));
				}
				else
				{
					conMonDevice.SendDeviceCommand(command, ToDeviceValue(requestedState));
				}

				lastSentState = value;
				lastSentTicks = EnvironmentEx.TickCount64;
				requestPending = false;

				// This delay gates later throttled requests, and its continuation sends any value
				// requested in the meantime.
				this.throttleTask = Task.Delay(ThrottleDelayMilliseconds).ContinueWith(this.OnThrottleElapsed);
			}
			else
			{
				requestPending = false;
			}
		}

		public void SetReceivedState(object state)
		{
			lastReceivedTicks = EnvironmentEx.TickCount64;
			lastReceivedState = state;
        }

		bool IConMonValueManager.RequestSetState(object state, bool forcedSend, bool throttle)
		{
			// A newer request overwrites an unsent one, so only the latest value goes out.
			requestedState = state;
			requestPending = true;
			if (!throttle || (this.throttleTask == null) || this.throttleTask.IsCompleted)
			{
				SendPendingState();
			}

			return true;
        }
		
		bool IConMonValueManager.ShouldApplyReceivedState(object candidateState)
		{
			// Device reports are declined while a request is waiting, so they cannot replace the
			// value about to be sent.
			if (HasPendingRequest)
			{
				return false;
			}

			return true;
		}

		private void OnThrottleElapsed(Task unused)
		{
			SendPendingState();
		}
	}
}
