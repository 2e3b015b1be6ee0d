/*
 * Output host that accepts only EventOutputActionEventArgs settings, reports itself as not
 * routable, has no trigger signal source and does nothing when an action is applied.
 */
using PRIRORA.IOActionManagement;

namespace IOActionManagement
{


    internal class VectorProviderPaneEditor :
        OutputActionHost
    {

        public VectorProviderPaneEditor () { }

        public override bool IsRoutable => false;

        /// <summary>
        /// This is a plain type test, so a null argument or any other args subtype gives false.
        /// </summary>
        public override bool ProcessesSettings(
            PRIRORA.NetworkTypes.OutputActionLib.OutputActionEventArgs
                actionSettings) =>
            actionSettings is
            PRIRORA.NetworkTypes.OutputActionLib.
            EventOutputActionEventArgs;

        internal override PRIRORA.RoutingEngine.IO.ITriggerSignalSource
        ViewMemory => null;

        protected override void ApplyActionToOutput(
            PRIRORA.NetworkTypes.OutputActionLib.OutputActionEventArgs actionSettings)
        { }

    }

}
