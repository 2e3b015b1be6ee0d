/*
 * A Boolean generic function, defaulting to true, shown as a white switch and stored through
 * console storage. It keeps the -restoreWindow command-line argument of each registered
 * application in step with its value. Registration pushes the current value to the new app before
 * recording it. UpdateHardware pushes the value to every recorded app. Both run under appIdsLock,
 * so a registration and a refresh cannot interleave on the list.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.SystemStartSequencerService;
using PRIRORA.UtilsLib;

namespace PRIRORA.AppManager.Functions
{
    public class AppManagerRestoreWindowsFunction : BoolGenericFunction
    {
        readonly List<string> appIds;
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AppManagerRestoreWindowsFunctions");
        static readonly BoolValueEventArgs defaultValue = BoolValueEventArgs.True;
        /// <summary>
        /// Guards appIds and the ModifyAppCommandLineArg calls made while iterating it.
        /// </summary>
        object appIdsLock = new object();

        public AppManagerRestoreWindowsFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends)
            : base(defaultValue, false)
        {
            appIds = new List<string>();

            SetFunctions(new SwitchGenericAssignerFunction(name, regularity, regular, index, legends, this), new ConsoleStorageGenericStorage(this), new NoGenericGrouping(this));
            GenericAssignerFunction.SetBaseColour(LedColourType.White);
        }

        public void RegisterByAppId(string appId)
        {
            PriroraAssert.Assert(NetworkComponentTypeHelper.CheckSystemStartSequencerIdExists(appId));
            lock (appIdsLock)
            {
                // The update runs before the add, so a new app gets the current setting at once
                // instead of waiting for the next UpdateHardware.
                UpdateAppCommandLineArg(appId);
                appIds.Add(appId);
            }
        }

        void UpdateAppCommandLineArg(string appId)
        {
            // True gives Add and false gives Remove; with the default true, each registration adds
            // -restoreWindow.
            var action = CurrentBoolValue.BoolValue ? CommandLineArgAction.Add : CommandLineArgAction.Remove;
            SystemStartSequencerClient.Instance.ModifyAppCommandLineArg(appId, @"-restoreWindow", action);
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "UpdateAppCommandLineArg: ModifyAppCommandLineArg has been called to " + action + " the command line argument -restoreWindow for app " + appId);
        }

        protected override void UpdateHardware()
        {
            lock (appIdsLock)
            {
                // Reapplies the current value to every registered id, duplicates included, in
                // registration order.
                appIds.ForEach(UpdateAppCommandLineArg);
            }
        }
    }
}
