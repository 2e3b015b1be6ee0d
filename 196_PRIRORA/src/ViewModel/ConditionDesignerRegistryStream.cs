/*
 * Registers a control for the event-manager user keys with the assigner, once, and keeps a
 * routing-id to name table in step with the event lists it reports. Each received event list
 * replaces the whole table and then raises currentWindow so listeners can rebuild.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using System.Collections.Generic;
using System;

namespace ViewModel
{
    sealed class ConditionDesignerRegistryStream
    {
        /// <summary>
        /// Set once ExtractDrive has registered the control; any later call throws
        /// InvalidOperationException.
        /// </summary>
        private bool valuesDisposed;

        public event EventHandler currentWindow;

        private readonly Dictionary<int, string> currentPath = new Dictionary<int, string>();

        public ConditionDesignerRegistryStream()
        {
        }

        public Dictionary<int, string> AllLabels => currentPath;

        public void ExtractDrive()
        {
            if (valuesDisposed)
            {
                throw new InvalidOperationException("Assigner controls already built");
            }

            EventAssignerControl eventUserKeysControl = new EventAssignerControl("EventManagerUserKeysControl", AssignerRegularity.ClientPaneGlobal, 0, 0);
            eventUserKeysControl.DisplayChanged += DeployDeployment;
            FunctionId eventUserKeysFnId = new FunctionId("EventManagerUserKeys", AssignerRegularity.ClientPaneGlobal, 0, 0);
            Assigner.TheAssigner.AssignById(eventUserKeysControl, eventUserKeysFnId, AssignerFunctionLocation.Up);

            valuesDisposed = true;
        }

        /// <summary>
        /// The parameters shadow the fields, which is why the table is reached through this. Values
        /// that are not event lists are ignored, and a duplicate routing id keeps the last name
        /// seen.
        /// </summary>
        private void DeployDeployment(object valuesDisposed, ValueEventArgs currentPath)
        {
            EventListValueEventArgs evtListVal = currentPath as EventListValueEventArgs;
            if (evtListVal != null)
            {
                this.currentPath.Clear();
                foreach (var kvp in evtListVal.EventList)
                {
                    this.currentPath[kvp.RoutingId] = kvp.Name;
                }

                OpenSolution();
            }
        }

        private void OpenSolution()
        {
            currentWindow?.Invoke(this, EventArgs.Empty);
        }
    }
}
