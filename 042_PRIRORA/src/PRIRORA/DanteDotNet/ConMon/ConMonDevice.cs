using System;
using System.Diagnostics;
using DanteFacade;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;


namespace PRIRORA.DanteDotNet.ConMon
{
    /// <summary>
    /// CobraNet ConMon Device interface 
    /// </summary>
    public abstract class ConMonDevice
    {
        string name;
        bool isOnline;
        bool isOnlineAmbiguous;
        DeviceId deviceId;

        static readonly SeverityTraceSource SeverityTraceSource = new SeverityTraceSource("ConMonDevice", SourceLevels.Information);

        /// <summary>
        /// Device identifier coresponding to the ConMon device.
        /// </summary>
        public DeviceId DeviceId { get { return deviceId; } internal set { deviceId = value; } }

        /// <summary>
        /// Apply the given DeviceId if it is different from the current DeviceId.
        /// </summary>
        /// <param name="danteDeviceId"></param>
        public void ApplyDeviceId(DeviceId danteDeviceId)
        {
            // Catches the case of the same instance, and of null replacing null, before Equals is
            // called on a possibly null argument.
            if (ReferenceEquals(DeviceId, danteDeviceId)) return;
            // An equal but separate id does not raise DeviceIdChanged. Setting null over a
            // non-null id falls through and does raise it.
            if (danteDeviceId != null && danteDeviceId.Equals(DeviceId)) return;
            DeviceId = danteDeviceId;
            OnDeviceIdChanged();
        }

        protected ConMonDevice(DeviceConstructionArguments constructionArguments)
        {
            PriroraAssert.Assert(constructionArguments != null, "constructionArguments != null");
            name = constructionArguments.InitialDeviceName;
        }

        /// <summary>
        /// DeviceIdChanged occurs when a different DeviceId is applied to the device.
        /// </summary>
        public event EventHandler DeviceIdChanged;


        protected virtual void OnDeviceIdChanged()
        {
            // The handler is copied to a local so that an unsubscribe on another thread between
            // the check and the call cannot cause a null call.
            var handler = DeviceIdChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        public string Name
        {
            get
            {
                PriroraAssert.Assert(name != null);
                return name;
            }
            set
            {
                // Only the setter rejects an empty name. The constructor takes the name from
                // DeviceConstructionArguments, which asserts the same rule.
                PriroraAssert.Assert(!string.IsNullOrEmpty(value));
                name = value;
            }
        }

        public bool IsOnline
        {
            get { return isOnline; }
            set
            {
                // Assigning the same value raises no event, so handlers only ever see real
                // changes.
                if (isOnline == value) return;

                isOnline = value;
                OnIsOnlineChanged();
            }
        }

        public bool IsOnlineAmbiguous
        {
            get { return isOnlineAmbiguous; }
            set
            {
                if (isOnlineAmbiguous == value) return;

                isOnlineAmbiguous = value;
                OnIsOnlineAmbiguousChanged();
            }
        }

        /// <summary>
        /// Public facing event to detect a device IsOnline state change.
        /// </summary>
        public event EventHandler IsOnlineChanged;

        protected virtual void OnIsOnlineChanged()
        {
            IsOnlineChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This is a hook for derived classes; the base class raises no event for ambiguity
        /// changes.
        /// </summary>
        protected virtual void OnIsOnlineAmbiguousChanged()
        {
        }

        public TraceSource TraceSource
        {
            get { return SeverityTraceSource; }
        }

        /// <summary>
        /// Returns true if a TraceSource is assigned and its switch level permits
        /// tracing at the requested TraceEventType level.
        /// </summary>
        protected bool ShouldTraceMessage(TraceEventType traceEventType)
        {
            // Returns false when there is no trace source, so callers can skip building costly
            // messages.
            return TraceSource?.Switch.ShouldTrace(traceEventType) ?? false;
        }

        protected void TraceMessage(TraceEventType traceEventType, string format, params object[] args)
        {
            PriroraAssert.Assert(format != null, "format != null");
            PriroraAssert.Assert(args != null, "args != null");

            TraceSource?.TraceEvent(traceEventType, 0, format, args);
        }

        /// <summary>
        /// Whether the device is currently buffering.
        /// </summary>
        /// <value></value>
        public abstract bool IsBuffering {
            get;
        }

        /// <summary>
        /// Start buffering.
        /// </summary>
        /// <param name="token"></param>
        public abstract bool StartBuffering(object token);
        /// <summary>
        /// Cancel buffering.
        /// </summary>
        /// <param name="token"></param>
        public abstract bool StopBuffering(object token);
    }
}
