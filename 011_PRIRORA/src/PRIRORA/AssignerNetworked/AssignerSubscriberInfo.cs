using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerService;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.ResultOutput;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using AssignerNetworked;

namespace PRIRORA.AssignerNetworked
{
    /// <summary>
    /// One remote client subscribed to this assigner's service, with the proxy controls that stand
    /// in for its proxy functions here. Callers lock the instance around the proxy control calls.
    /// </summary>
    public class AssignerSubscriberInfo
    {
        /// <summary>
        /// Control handles start above 100; the client's proxy function refuses lower ones.
        /// </summary>
        private const int FirstControlHandle = 101;

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("AssignerSubscriberInfo", SourceLevels.Warning);

        private readonly AssignerServiceSubscriberInfo serviceSubscriberInfo;
        private readonly Dictionary<int, ProxyAssignerControl> proxyControls = new Dictionary<int, ProxyAssignerControl>();
        private readonly CmdLevel parentLevel;
        private readonly CmdLevel cmdLevel;
        private int nextControlHandle = FirstControlHandle;
        private volatile bool accessAllowed = true;

        public AssignerSubscriberInfo(AssignerServiceSubscriberInfo serviceSubscriberInfo, CmdLevel parentLevel)
        {
            this.serviceSubscriberInfo = serviceSubscriberInfo;
            this.parentLevel = parentLevel;
            cmdLevel = new CmdLevel("S" + serviceSubscriberInfo.ClientInstanceId, "Subscriber " + serviceSubscriberInfo.DiagName);
            cmdLevel.AddCmd(new ListProxyControlsCommand("LPCons", "[options] List this subscriber's PROXY controls.", null, this).Cmd);
            parentLevel?.AddCmd(cmdLevel);
        }

        public AssignerServiceSubscriberInfo ServiceSubscriberInfo => serviceSubscriberInfo;

        /// <summary>
        /// False once the subscriber is being removed: its remaining input is dropped.
        /// </summary>
        public bool AccessAllowed => accessAllowed;

        /// <summary>
        /// Creates a proxy control that returns the function's prepare and display data to the
        /// subscriber under the subscriber's function handle.
        /// </summary>
        internal ProxyAssignerControl CreateProxyControl(FunctionId functionId, int functionHandle, out int controlHandle)
        {
            controlHandle = nextControlHandle++;
            var control = new ProxyAssignerControl(functionId.Name, functionId.Regularity, functionId.Regular, functionId.Index,
                controlHandle, functionHandle, this);
            proxyControls.Add(controlHandle, control);
            return control;
        }

        internal ProxyAssignerControl FindProxyControl(int controlHandle)
        {
            proxyControls.TryGetValue(controlHandle, out var control);
            return control;
        }

        /// <summary>
        /// Unassigns and forgets the proxy control, then tells the subscriber its function handle
        /// has expired so it can drop or recreate its proxy function.
        /// </summary>
        internal void ExpireProxyControl(int controlHandle, int functionHandle, FunctionId functionId)
        {
            var control = FindProxyControl(controlHandle);
            if (control == null || control.FunctionHandle != functionHandle)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "ExpireProxyControl: no proxy control {0} for function {1} [{2}] of {3}",
                    controlHandle, functionHandle, functionId, serviceSubscriberInfo.DiagName);
                return;
            }
            proxyControls.Remove(controlHandle);
            control.DeassignFunction();
            control.SetExpired();
            serviceSubscriberInfo.BatchReturnExpiredFunctionHandle(functionHandle, controlHandle);
        }

        /// <summary>
        /// Stops further input and unassigns every proxy control of the leaving subscriber.
        /// </summary>
        internal void PrepareForRemoval()
        {
            accessAllowed = false;
            foreach (var control in proxyControls.Values)
            {
                control.DeassignFunction();
                control.SetExpired();
            }
            proxyControls.Clear();
            parentLevel?.RemoveCmd(cmdLevel);
        }

        /// <summary>
        /// The proxy controls, for the LPCons listing.
        /// </summary>
        internal AssignableControl[] UpdateReference(Filter<AssignableControl> filter)
        {
            IEnumerable<AssignableControl> controls;
            lock (this)
            {
                controls = proxyControls.Values.ToArray();
            }
            return (filter == null ? controls : filter(controls)).ToArray();
        }

        public override string ToString()
        {
            return serviceSubscriberInfo.DiagName + " proxy controls: " + proxyControls.Count + (accessAllowed ? "" : " (removing)");
        }
    }
}
