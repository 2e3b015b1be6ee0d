/*
 * Creates a switch assigner function named "RefreshDanteDevices" whose action calls BrowseInvoke
 * on the shared ServiceDiscoveryManager instance; each ComposeDriver call builds one such object.
 */
using PRIRORA;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.DraneNo.GenericControl
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            UncheckDockingPane();
        }

        private static void UncheckDockingPane()
        {
            // The new object is not kept in a variable here; DeleteImage is passed as its Action.
            new EventTriggerSwitchAssignerFunction("RefreshDanteDevices", AssignerRegularity.Analogue, 
                0, 0, new string[] { "Rfsh", "Refresh Dante" }, new Action(DeleteImage), 
                default(LedStatus?), default(LedStatus?), LedStatus.Green, LedColourType.Led);
        }

        private static void DeleteImage()
        {
            ServiceDiscoveryManager.Instance.BrowseInvoke();
        }
    }
}
