/*
 * Keeps a map from endpoint string to the time of that endpoint's latest subscription, and raises
 * MeterDataEndpointsChanged when the set of endpoints may have changed. Subscribing adds or
 * refreshes an entry. A 60-second timer started in the constructor removes entries that have not
 * been refreshed for more than 60 seconds, going through the same unsubscribe path. The service
 * attribute makes one instance handle calls one at a time, but the timer handler runs on a
 * separate thread, so every access to the map goes through m_lock.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Diagnostics;
using System.Threading;
using System.Timers;

using PRIRORA.Severity;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;

using Timer = System.Timers.Timer;

namespace PRIRORA.MeterDataManager.Services
{
    /// <summary>
    /// Lets meter endpoints subscribe for meter data; subscriptions that are not refreshed time out.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public abstract class MeterDataEndpointService : KeepAliveService
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MeterDataEndpointService", SourceLevels.Information); 

        public event EventHandler MeterDataEndpointsChanged;

        public IEnumerable<string> EndpointsForMeterData
        {
            get
            {
                lock (m_lock)
                {
                    // Returns a copy taken under the lock, so callers can enumerate it while
                    // subscriptions keep changing.
                    return new List<string>(m_endpointsForMeterData.Keys);
                }
            }
        }

        protected MeterDataEndpointService()
        {
            m_endpointSubscriptionTimer.Elapsed += EndpointSubscriptionTimerElapsedHandler;
            m_endpointSubscriptionTimer.Start();
        }

        void EndpointSubscriptionTimerElapsedHandler(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The handler runs on a timer thread, and any exception is logged here so it does
                // not escape into the timer.
                ThreadManager.AddAndSetDebugName("MeterDataEndpointService EndpointSubscriptionTimerElapsedHandler");
                CheckForTimedOutSubscriptions();
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, ex.ToString());
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        void CheckForTimedOutSubscriptions()
        {
            DateTime now = DateTime.Now;

            Dictionary<string, DateTime> endpointsForMeterData;
            lock (m_lock)
            {
                // Works on a snapshot so that UnsubscribeForMeterData can take the lock itself
                // while the entries are visited.
                endpointsForMeterData = new Dictionary<string, DateTime>(m_endpointsForMeterData);
            }

            foreach (KeyValuePair<string, DateTime> kvp in endpointsForMeterData)
            {
                string subEndPoint = kvp.Key;
                DateTime lastSubscriptionRefresh = kvp.Value;
                // Example: an entry refreshed 61 s before this check is removed. Because the check
                // runs only every 60 s, an unrefreshed entry can survive for almost 120 s.
                if ((now - lastSubscriptionRefresh).TotalMilliseconds > 60000)
                {
                    UnsubscribeForMeterData(subEndPoint);
                }
            }
        }

        public void SubscribeForMeterData( string endpoint )
        {
            bool endpointsChanged;
            lock (m_lock)
            {
                // Only a new endpoint counts as a change. Refreshing a known one just moves its
                // timestamp and raises no event.
                endpointsChanged = !m_endpointsForMeterData.ContainsKey(endpoint);
                m_endpointsForMeterData[endpoint] = DateTime.Now;
            }
            if (endpointsChanged)
            {
                // Raised outside the lock, so handlers can read EndpointsForMeterData without
                // deadlocking.
                MeterDataEndpointsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void UnsubscribeForMeterData( string endpoint )
        {
            lock (m_lock)
            {
                m_endpointsForMeterData.Remove(endpoint);
            }
            // Raised even when the endpoint was not in the map.
            MeterDataEndpointsChanged?.Invoke(this, EventArgs.Empty);
        }

        readonly Dictionary<string, DateTime> m_endpointsForMeterData = new Dictionary<string, DateTime>();
        readonly object m_lock = new object(); 
        /// <summary>
        /// Interval in milliseconds. System.Timers.Timer resets automatically by default, so the
        /// check repeats every 60 s.
        /// </summary>
        readonly Timer m_endpointSubscriptionTimer = new Timer(60000);
    }
}
