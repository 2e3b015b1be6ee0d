/*
 * Output host for event actions that accepts only event output settings, is not routable, exposes
 * no trigger signal source and does nothing when an action is applied.
 */
using PRIRORA.IOActionManagement;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.RoutingEngine.IO;

namespace IOActionManagement
{
    class EventOutputActionHost : OutputActionHost
    {

        public EventOutputActionHost() : base()
        {
        }

        public override bool IsRoutable => false;

        public override bool ProcessesSettings(OutputActionEventArgs actionSettings)
        {
            return (actionSettings is EventOutputActionEventArgs);
        }

        internal override ITriggerSignalSource ListDeployment => null;

        /// <summary>
        /// Applying an event action writes to no output.
        /// </summary>
        protected override void ApplyActionToOutput(OutputActionEventArgs actionSettings)
        {
        }
    }
}
