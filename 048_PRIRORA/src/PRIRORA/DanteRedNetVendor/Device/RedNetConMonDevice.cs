/*
 * Represents a RedNet device on ConMon. It sends actions and commands through its
 * DeviceController, but only while online. Every command sent restarts a one-shot settle timer.
 * Incoming unit-change messages are passed to the message processor only when no timer is pending.
 * When the timer fires, the device asks for its full status and clears the timer. Both
 * commandTimer and timerLock are static, so every instance shares a single settle window.
 * Buffering is tracked separately, as a set of caller-supplied tokens.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using DanteFacade;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteRedNetVendor.Implementation;
using static PRIRORA.DanteRedNetVendor.Implementation.Constants;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteRedNetVendor.Device
{
    public class RedNetConMonDevice : ConMonDevice
    {
        internal RedNetConMonDevice(DeviceConstructionArguments constructionArguments, DeviceController deviceController) :
            base(constructionArguments) 
        {
            this.deviceController = deviceController;
            deviceContext = constructionArguments.DeviceContext;
        }

        /// <summary>
        /// This is the delay in milliseconds before the follow-up status request. Because Change
        /// uses Timeout.Infinite as the period, the timer fires only once.
        /// </summary>
        static readonly Int32 commandSettleTime = 1024;
        static readonly Object timerLock = new Object();

        public void SetMessageProcessor(IMessageProcessor messageProcessor)
        {
            this.messageProcessor = messageProcessor;
        }

        /// <summary>
        /// The device counts as buffering while at least one token is still registered.
        /// </summary>
        public override Boolean IsBuffering
        {
            get
            {
                lock (bufferingLock)
                {
                    return bufferingTokens.Count > 0;
                }
            }
        }

        /// <summary>
        /// HashSet.Add returns false when the token is already registered, so a duplicate start is
        /// counted only once.
        /// </summary>
        public override Boolean StartBuffering(Object token)
        {
            lock (bufferingLock)
            {
                return bufferingTokens.Add(token);
            }
        }

        /// <summary>
        /// Returns false for a token that was never started. A single stop undoes a start no matter
        /// how many times that start was repeated.
        /// </summary>
        public override Boolean StopBuffering(Object token)
        {
            lock (bufferingLock)
            {
                if (!bufferingTokens.Remove(token))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The pending timer is replaced, so commands that arrive close together push the deadline
        /// back. For example, commands at 0 ms and 500 ms lead to a single status request at about
        /// 1524 ms. The Timer(TimerCallback) constructor passes the timer itself as the callback
        /// state.
        /// </summary>
        void RestartCommandTimer()
        {
            lock (timerLock)
            {
                commandTimer?.Dispose();
                commandTimer = new Timer(OnCommandTimerElapsed);
                commandTimer.Change(commandSettleTime, Timeout.Infinite);
            }
        }

        /// <summary>
        /// A null DeviceId is treated as invalid, so no request is sent until the device has been
        /// identified.
        /// </summary>
        public void RequestDeviceState()
        {
            if (IsOnline && (DeviceId?.IsValid ?? false))
            {
                deviceController.RequestDeviceStatus(Name);
            }
        }

        /// <summary>
        /// When the device is offline, nothing is sent and the timer is left alone.
        /// </summary>
        public void SendDeviceAction(Command command)
        {
            if (IsOnline)
            {
                deviceController.SendDeviceAction(Name, command);
                RestartCommandTimer();
            }
        }
        
        public void SendDeviceCommand(Command command, Int16 value)
        {
            if (IsOnline)
            {
                deviceController.SendDeviceCommand(Name, command, value);
                RestartCommandTimer();
            }
        }

        public void SendChannelCommand(Command command, Byte channel, Byte value)
        {
            if (IsOnline)
            {
                deviceController.SendChannelCommand(Name, command, channel, value);
                RestartCommandTimer();
            }
        }

        /// <summary>
        /// The timer is read under its lock, but the processor is called outside it. Unit changes
        /// that arrive during the settle window are dropped, not queued.
        /// </summary>
        internal void HandleUnitChangeMessage(UnitChangeMessage message)
        {
            var isIdle = false;

            lock (timerLock)
            {
                isIdle = commandTimer == null;
            }

            if (isIdle)
            {
                messageProcessor?.ProcessUnitChangeMessage(message);
            }
        }

        /// <summary>
        /// Requesting status here refreshes state whenever the device's identity or online status
        /// changes, before base listeners are notified.
        /// </summary>
        protected override void OnDeviceIdChanged()
        {
            RequestDeviceState();
            base.OnDeviceIdChanged();
        }

        protected override void OnIsOnlineChanged()
        {
            RequestDeviceState();
            base.OnIsOnlineChanged();
        }

        protected override void OnIsOnlineAmbiguousChanged()
        {
            RequestDeviceState();
            base.OnIsOnlineAmbiguousChanged();
        }

        /// <summary>
        /// A failed request is traced so it cannot escape on the timer thread. The finally block
        /// clears the timer whether or not the request succeeds.
        /// </summary>
        void OnCommandTimerElapsed(Object state)
        {
            try
            {
                RequestDeviceState();
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, $"RequestDeviceState failed with {ex}");
            }
            finally
            {
                lock (timerLock)
                {
                    // Because state is the timer that fired, a callback from a timer that has
                    // since been replaced leaves the newer one running.
                    if (ReferenceEquals(commandTimer, state))
                    {
                        commandTimer.Dispose();
                        commandTimer = null;
                    }
                }
            }
        }

        #region Fields

        readonly DeviceController deviceController;
        readonly Object deviceContext;
        IMessageProcessor messageProcessor;
        readonly HashSet<Object> bufferingTokens = new HashSet<Object>();
        readonly Object bufferingLock = new Object(); // For buffering lock
        /// <summary>
        /// This field is static, so a command from any instance delays unit-change handling for
        /// every instance.
        /// </summary>
        static Timer commandTimer;
        
        #endregion
    }
}
