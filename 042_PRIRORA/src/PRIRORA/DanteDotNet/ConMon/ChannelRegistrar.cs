/*
 * Tracks which control-message and monitoring-message registrations a client has had confirmed,
 * and sends requests to change them through that client. The public request methods drop any
 * request that would not change the confirmed state, attach a callback and hand the request to the
 * client. The callbacks record the new state on success, or resubmit the same request on failure
 * up to a retry limit. RemakeRegistrations replays every confirmed registration with new requests
 * that use the same callbacks. The per-direction channel lists are shared between callers and
 * callbacks, so each access locks the list itself.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using DanteFacade;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.ConMon
{
    sealed public class ChannelRegistrar
    {
        /// <summary>
        /// The callbacks resubmit only while ResponseCount is below this value, so a failure with
        /// count 9 is resubmitted and a failure with count 10 is only logged as an error.
        /// </summary>
        const uint MaximumSubmissionCount = 10;
        static readonly SeverityTraceSource SeverityTraceSource = new SeverityTraceSource("ChannelRegistrar", SourceLevels.Information);
        readonly Client client;
        Client Client { get { return client; } }

        /// <summary>
        /// Set only by the control-message callback after a success, so it holds the confirmed
        /// state and not a pending one.
        /// </summary>
        bool receivingControlMessages;
        
        /// <summary>
        /// Built once with exactly the RX and TX keys, and the key set never changes afterwards. A
        /// lookup with any other direction throws KeyNotFoundException.
        /// </summary>
        readonly System.Collections.Generic.Dictionary<ChannelDirection, System.Collections.Generic.List<ChannelType>> synchedChannels =
            new[] { ChannelDirection.RX, ChannelDirection.TX }
            .ToDictionary(channelDirection => channelDirection, channelDirection => new System.Collections.Generic.List<ChannelType>());

        internal ChannelRegistrar(Client client)
        {
            this.client = client;
        }

        public bool ReceivingControlMessages
        {
            get { return receivingControlMessages; }
            private set { receivingControlMessages = value; }
        }

        public ChannelType[] InboundMonitoringChannels
        {
            get
            {
                var activeChannels = CopyActivity(ChannelDirection.RX);
                // ToArray runs under the list's lock, so callers get a snapshot that later
                // callbacks cannot change.
                lock (activeChannels) { return activeChannels.ToArray(); }
            }
        }
        public ChannelType[] OutboundMonitoringChannels
        {
            get
            {
                var activeChannels = CopyActivity(ChannelDirection.TX);
                lock (activeChannels) { return activeChannels.ToArray(); }
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, and callers lock on that list before reading
        /// or changing it.
        /// </summary>
        System.Collections.Generic.List<ChannelType> CopyActivity(ChannelDirection direction)
        {
            return synchedChannels[direction];
        }

        public void RequestReceiveControlMessages(ValueRequest<bool> request)
        {
            SeverityTraceSource.TraceEvent(TraceEventType.Verbose, 0, "RequestReceiveControlMessages({0})", request);

            // Compares only against the confirmed state, so a request that is still pending does
            // not stop a second identical request from being sent.
            if (request.Value == ReceivingControlMessages)
            {
                SeverityTraceSource.TraceEvent(TraceEventType.Warning, 0, "{0} is already configured to receive control messages.", Client.Name);
                return;
            }

            // The += adds this handler to any callback the caller already set, so both run when
            // the client reports the outcome.
            request.Callback += ReceiveControlMessagesRequestCallback;
            Client.RequestRegisterForControlMessages(request, false);
        }

        public void RequestReceiveMonitoringMessages(MonitoringMessageRequest request)
        {
            SeverityTraceSource.TraceEvent(TraceEventType.Verbose, 0, "RequestReceiveMonitoringMessages({0})", request);

            var direction = request.Direction;
            var activeChannels = CopyActivity(direction);
            // The lock covers only the duplicate check, and the list itself is changed later in
            // the callback once the change is confirmed.
            lock (activeChannels)
            {
                var channel = request.Channel;
                // Status true asks to add the channel and false asks to remove it. Enabling a
                // channel already in the list, or disabling one not in it, is logged and dropped.
                if (request.Status)
                {
                    if (activeChannels.Contains(channel))
                    {
                        SeverityTraceSource.TraceEvent(TraceEventType.Warning, 0, "Already configured to receive {0} monitoring messages on the {1} channel.", direction, channel);
                        return;
                    }
                }
                else
                {
                    if (!activeChannels.Contains(channel))
                    {
                        SeverityTraceSource.TraceEvent(TraceEventType.Warning, 0, "Not configured to receive {0} monitoring messages on the {1} channel.", direction, channel);
                        return;
                    }
                }
            }

            request.Callback += ResubmitMonitoringMessageRegistration;
            Client.RequestRegisterForMonitoringMessages(request, false);
        }

        /// <summary>
        /// For example, with control messages on, RX holding one channel and TX empty, this sends
        /// one control request and one monitoring request.
        /// </summary>
        internal void RemakeRegistrations()
        {
            SeverityTraceSource.TraceEvent(TraceEventType.Verbose, 0, "RemakeRegistrations");

            if (ReceivingControlMessages)
            {
                var request = new ValueRequest<bool>(true) { Callback = ReceiveControlMessagesRequestCallback };
                Client.RequestRegisterForControlMessages(request, false);
            }

            foreach (var direction in synchedChannels)
            {
                var channels = direction.Value;
                // The lock is held for the whole loop, so no other thread can change the list
                // while it is being enumerated.
                lock (channels)
                {
                    foreach (var channel in channels)
                    {
                        var request = new MonitoringMessageRequest(channel, direction.Key, true) { Callback = ResubmitMonitoringMessageRegistration };
                        Client.RequestRegisterForMonitoringMessages(request, false);
                    }
                }
            }
        }
        
        void ReceiveControlMessagesRequestCallback(ValueRequest<bool> request)
        {
            if (request.WasSuccessful)
            {
                SeverityTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Successfully registered for control messages ({0})", request.Value);
                ReceivingControlMessages = request.Value;
                return;
            }

            // ResetForResubmission runs before the same request object is sent again.
            // Resubmissions pass true, where first submissions pass false.
            if (request.ResponseCount < MaximumSubmissionCount)
            {
                SeverityTraceSource.TraceEvent(TraceEventType.Warning, 0, "ReceiveControlMessagesRequestCallback({0}): request failed ({1}), resubmitting ({2})", request.Value, request.ResultString, request.ResponseCount);
                request.ResetForResubmission();
                Client.RequestRegisterForControlMessages(request, true);
                return;
            }

            SeverityTraceSource.TraceEvent(TraceEventType.Error, 0, "ReceiveControlMessagesRequestCallback({0}): request failed ({1}), not resubmitting ({2})", request.Value, request.ResultString, request.ResponseCount);
        }
        /// <summary>
        /// On success, a true status adds the channel if it is absent, and a false status removes
        /// it, which does nothing if it is already absent.
        /// </summary>
        void ResubmitMonitoringMessageRegistration(MonitoringMessageRequest request)
        {
            if (request.WasSuccessful)
            {
                SeverityTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Successfully registered for monitoring messages ({0} {1} {2})", request.Channel, request.Direction, request.Status);
                var activeChannels = CopyActivity(request.Direction);
                lock (activeChannels)
                {
                    var channelType = request.Channel;
                    if (request.Status)
                    {
                        if (!activeChannels.Contains(channelType))
                        {
                            activeChannels.Add(channelType);
                            return;
                        }
                    }
                    else
                    {
                        activeChannels.Remove(channelType);
                        return;
                    }
                }
            }
            else
            {
                // Same retry rule as for control messages: the request is resubmitted while
                // ResponseCount is below MaximumSubmissionCount, and otherwise the failure is
                // logged as an error.
                if (request.ResponseCount < MaximumSubmissionCount)
                {
                    SeverityTraceSource.TraceEvent(TraceEventType.Warning, 0, "ReceiveMonitoringMessagesRequestCallback({0} {1} {2}): request failed ({3}), resubmitting ({4})", request.Channel, request.Direction, request.Status, request.ResultString, request.ResponseCount);
                    request.ResetForResubmission();
                    Client.RequestRegisterForMonitoringMessages(request, true);
                    return;
                }

                SeverityTraceSource.TraceEvent(TraceEventType.Error, 0, "ReceiveMonitoringMessagesRequestCallback({0} {1} {2}): request failed ({3}), not resubmitting ({4})", request.Channel, request.Direction, request.Status, request.ResultString, request.ResponseCount);
            }
        }
    }
}
