using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Assigner;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;


namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// Abstract class for helper class to manage informing open console switches when certain
    /// DAW switches are pressed
    /// </summary>
    public abstract class SwitchInputNotifierManager
    {
        #region Fields

        protected static readonly SeverityTraceSource s_trace
            = new SeverityTraceSource("SwitchInputNotifierManager", SourceLevels.Warning);

        /// <summary>
        /// Functions to notify, keyed by regular
        /// </summary>
        private readonly Dictionary<int, SwitchValueSenderAssignerFunction> m_NotifierFunctionDictionary
            = new Dictionary<int, SwitchValueSenderAssignerFunction>();

        /// <summary>
        /// List of switch event types that we can send notifications for
        /// </summary>
        private readonly SwitchEventType[] m_NotifiableSwitchEventTypes;
        #endregion

        #region Properties
        /// <summary>
        /// The same dictionary is exposed to subclasses so that they can register and look up
        /// notifiers themselves.
        /// </summary>
        protected Dictionary<int, SwitchValueSenderAssignerFunction> NotifierFunctionDictionary
        {
            get { return m_NotifierFunctionDictionary;}
        }

        #endregion

        #region ctor
        protected SwitchInputNotifierManager(SwitchEventType[] notifiableSwitchEventTypes)
        {
            m_NotifiableSwitchEventTypes = notifiableSwitchEventTypes;
        }
        #endregion // ctor

        #region PublishQueue

        /// <summary>
        /// The captionSet value is passed on as the source regular for the subclass lookup.
        /// </summary>
        internal void PublishQueue(int captionSet, ValueEventArgs notifierData)
        {
            // Manage passing handling to the SwitchInputNotifierManager

            if (notifierData is SwitchValueEventArgs switchNotifierData)
            {
                // NB For now we only support switch notifications
                if (m_NotifiableSwitchEventTypes == null || m_NotifiableSwitchEventTypes.Contains(switchNotifierData.SwitchValue))
                {
                    // Figure out if there are any functions we should be sending this event to, and send it if we find any
                    SendSwitchNotificationViaFunctions(captionSet, switchNotifierData);
                }
            }
            else
            {
                // Any value that is not a switch value is traced and dropped.
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "NotifyOfNewInput cannot use a non-SwitchValueEventArgs type.");
            }
        }
        #endregion // Queue Publishing

        #region AddSwitchFunctionMapping

        /// <summary>
        /// Add a generic <see cref="SwitchValueSenderAssignerFunction"/> that links the 8 open consoles to
        /// the DAW. These functions will be dealt with differently dependent on the subclass of
        /// <see cref="SwitchInputNotifierManager"/>
        /// </summary>
        /// <param name="notifierFunction">The function to hook up</param>
        public abstract void AddInputNotifierFunction(SwitchValueSenderAssignerFunction notifierFunction);
        #endregion // AddBinarySwitchFunctionMapping

        protected abstract void SendSwitchNotificationViaFunctions(int sourceRegular, SwitchValueEventArgs switchArgs);
    }
}
