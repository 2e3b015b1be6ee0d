using System.Collections.Generic;
using System.Diagnostics;
using Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;


namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// Helper class to manage informing open console switches when certain DAW switches are
    /// pressed
    /// </summary>
    public class DawPortSwitchInputNotifierManager : SwitchInputNotifierManager
    {
        #region ctor
        /// <summary>
        /// A null array means every switch event type is notified; see PublishQueue.
        /// </summary>
        public DawPortSwitchInputNotifierManager(SwitchEventType[] notifiableSwitchEventTypes)
            : base(notifiableSwitchEventTypes) { }
        #endregion // ctor

        /// <summary>
        /// Return all the functions matching the same daw item as the passed-in item
        /// </summary>
        /// <param name="anyFunction">A function that is on the same DAW node to match</param>
        /// <returns>A list of all the matching functions</returns>
        private IReadOnlyList<int> ResolveTreeNode(int anyFunction)
        {
            // The returned ports include the source port itself when it sits on that DAW node.
            return DawControlManager.TheDawControlManager.GetAllPortsOnSameDawAsPort(anyFunction);
        }

        #region AddInputNotifierFunction

        /// <summary>
        /// Add a SwitchValueSenderAssignerFunction which will notify of switch changes
        /// </summary>
        /// <param name="notifierFunction">The switch to register for notification
        ///     changes</param>
        public override void AddInputNotifierFunction(SwitchValueSenderAssignerFunction notifierFunction)
        {
            // Each regular may register only once; in builds where the assert does not stop
            // execution, a later registration replaces the earlier one.
            PriroraAssert.Assert(!NotifierFunctionDictionary.ContainsKey(notifierFunction.Regular),
                "Duplicate function regular registering not allowed");
            NotifierFunctionDictionary[notifierFunction.Regular] = notifierFunction;
        }
        #endregion

        protected override void SendSwitchNotificationViaFunctions(int sourceRegular, SwitchValueEventArgs switchArgs)
        {
            // A notification fans out to every port on the same DAW, not just the port it came
            // from.
            IReadOnlyList<int> functionsForWhichToSendNotification = ResolveTreeNode(sourceRegular);

            if (functionsForWhichToSendNotification.Count > 0)
            {
                foreach (var function in functionsForWhichToSendNotification)
                {
                    // For each function (channel) for which we need to send a notification, look up the assigner function we should
                    // send the notification to
                    if (this.NotifierFunctionDictionary.TryGetValue(function, out var switchAssignerFunction))
                    {
                        switchAssignerFunction.SendToDisplays(switchArgs);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Bad regular for sending notification!");
                    }
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Empty regular list for sending notification!");
            }
        }
    }
}
