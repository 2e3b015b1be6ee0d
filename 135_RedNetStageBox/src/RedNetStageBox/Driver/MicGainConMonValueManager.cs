/*
 * Tracks one ConMon setting, either a whole-device value or one channel's value, and turns set
 * requests into RedNet commands. A request is stored as pending and sent at once, unless
 * coalescing is asked for while a 256 ms write window is still open. In that case only the newest
 * request is kept, and it is sent when the window ends. The last sent and last received values are
 * kept with their tick times, and the newer of the two counts as the current state, so a request
 * equal to it is dropped instead of sent. Device reports are refused while a request is pending.
 */
using System;
using System.Threading.Tasks;
using PRIRORA.DanteRedNetVendor.Device;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.UtilsLib;
using static PRIRORA.DanteRedNetVendor.Implementation.Constants;

namespace RedNetStageBox.Driver
{
    /// <summary>
    /// Handles the transaction logic between consumers and ConMon.
    /// </summary>
    internal class MicGainConMonValueManager : IConMonValueManager
    {
        /// <summary>
        /// Length of the write window: after each send, coalesced requests wait this long before
        /// SendPendingState runs again.
        /// </summary>
        private static readonly int WriteTransactionTimeoutMilliseconds = 256;

        private readonly RedNetConMonDevice device;

        private readonly Command command;

        /// <summary>
        /// When set, commands go out through SendChannelCommand with a byte value; when null,
        /// SendDeviceCommand with a short value is used.
        /// </summary>
        private readonly byte? channel;

        /// <summary>
        /// Delay task started after each send; while it has not completed, coalesced requests are
        /// held rather than sent.
        /// </summary>
        private Task writeTransaction;

        /// <summary>
        /// Zero means nothing has been sent yet, which HasSent relies on.
        /// </summary>
        private ulong lastSentTicks;

        private object lastSentState;

        /// <summary>
        /// Zero means no state has been received yet; RegisterReceivedState sets it.
        /// </summary>
        private ulong lastReceivedTicks;

        private object lastReceivedState;

        private bool requestPending;

        /// <summary>
        /// Only the latest request is kept; a newer RequestSetState overwrites it even if the
        /// earlier one was never sent.
        /// </summary>
        private object requestedState;
        
        internal MicGainConMonValueManager(Command command, RedNetConMonDevice device, byte? channel = default)
        {
            this.device = device;

            this.command = command;
            this.channel = channel;
        }

        #region Interface impl.

        /// <inheritdoc />
        int? IConMonValueManager.LastRequestThreadId => default;

        /// <inheritdoc />
        int? IConMonValueManager.ReceivedStateDependencyThreadId => default;

        #endregion

        /// <inheritdoc />
        bool IConMonValueManager.GetLastReceivedState<T>(out T value)
        {
            // Fails both when nothing has been received and when the received object is not a T,
            // for example a bool pad state asked for as float.
            if (HasReceived && this.lastReceivedState is T state)
            {
                value = state;
                return true;
            }

            value = default(T);
            return false;
        }
        
        /// <summary>
        /// True from a request until it is sent or the device is found to hold it already.
        /// </summary>
        private bool HasPendingRequest => this.requestPending;

        private bool HasSent => lastSentTicks != 0;

        private bool HasReceived => lastReceivedTicks != 0;

        private object CurrentState
        {
            get
            {
                if (HasSent && HasReceived)
                {
                    // The later event wins, and a tie goes to the received value: sent at tick
                    // 1000 and received at 1200 gives the received state, while received at 900
                    // gives the sent one.
                    return lastSentTicks <= lastReceivedTicks ? lastReceivedState : this.lastSentState;
                }

                if (HasSent)
                {
                    return this.lastSentState;
                }

                if (HasReceived)
                {
                    return lastReceivedState;
                }
                
                return null;
            }
        }

        private short ToDeviceValue(object state)
        {
            if (state is float floatState)
            {
                // Only the upper bound is clamped before the cast truncates: 40.7f gives 40,
                // 50000f gives 32767.
                return (short)Math.Min(short.MaxValue, floatState);
            }

            if (state is bool boolState)
            {
                return (short)(boolState ? 1 : 0);
            }

            return 0; // Cannot convert.
        }

        private byte ToChannelValue(object state)
        {
            if (state is float floatState)
            {
                // Clamped to 255 before truncation, so a 65 dB request becomes 65 and 300f becomes
                // 255.
                return (byte)Math.Min(byte.MaxValue, floatState);
            }

            if (state is bool boolState)
            {
                return (byte)(boolState ? 1 : 0);
            }

            return 0; // Cannot convert.
        }

        private void SendPendingState()
        {
            var t = requestedState;
            // Skips the send when the request equals the current state, so repeating a value, or
            // asking for the value the device just reported, sends no command.
            if (this.HasPendingRequest && !t.Equals(this.CurrentState))
            {
                if (this.channel.HasValue)
                {
                    this.device.SendChannelCommand(this.command, this.channel.Value, this.ToChannelValue(requestedState));
                }
                else
                {
                    this.device.SendDeviceCommand(this.command, ToDeviceValue(requestedState));
                }

                this.lastSentState = t;
                lastSentTicks = EnvironmentEx.TickCount64;
                this.requestPending = false;
                // Opens the write window; when it elapses, SendPendingState runs again as a
                // continuation and sends any request that arrived in the meantime with coalesce
                // set.
                this.writeTransaction = Task.Delay(WriteTransactionTimeoutMilliseconds).ContinueWith(OnWriteTransactionCompleted);
            }
            else if (this.HasPendingRequest)
            {
                // The request already matches the known state, so it no longer counts as pending.
                this.requestPending = false;
            }
        }

        /// <summary>
        /// Registers the state last received from the device.
        /// </summary>
        /// <param name="state">State received from ConMon.</param>
        public void RegisterReceivedState(object state)
        {
            // The MP8R driver calls this after a parameter accepts a device-reported value, so
            // later requests are compared against it in CurrentState.
            this.lastReceivedTicks = EnvironmentEx.TickCount64;
            this.lastReceivedState = state;
        }
        
        /// <inheritdoc />
        bool IConMonValueManager.RequestSetState(object state, bool isUserRequest, bool coalesce)
        {
            this.requestedState = state;
            this.requestPending = true;

            // Sends now when coalescing is off, when nothing has been sent yet, or when the last
            // window has ended; otherwise OnWriteTransactionCompleted sends the request later.
            // Example: after 15 is sent, coalesced requests of 20 and then 25 within 256 ms leave
            // only 25, which is sent when the window closes.
            if (!coalesce || this.writeTransaction == null || this.writeTransaction.IsCompleted)
            {
                this.SendPendingState();
            }

            // Returns true whether the request was sent, held, or dropped because it matched the
            // current state.
            return true;
        }

        /// <inheritdoc />
        bool IConMonValueManager.ShouldApplyReceivedState(object state)
        {
            if (HasPendingRequest)
            {
                // Keeps an unsent request from being overwritten by a device report that came
                // before it.
                return false;
            }

            return true;
        }

        private void OnWriteTransactionCompleted(Task task)
        {
            this.SendPendingState();
        }
    }
}
