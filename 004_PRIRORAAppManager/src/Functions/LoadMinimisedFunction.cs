/*
 * A Boolean generic function, defaulting to false, shown as a white switch with console storage.
 * It keeps the -minimised command-line argument of every registered application matching its
 * value. RegisterByAppId asserts that the id exists, applies the current value to that app and
 * then records the id. UpdateHardware reapplies the value to every recorded app.
 * AppLauncherFunction also reads CurrentBoolValue at each press to choose the -minimised action
 * for StartApp.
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
    public class LoadMinimisedFunction : BoolGenericFunction
    {
        /// <summary>
        /// Ids in registration order. Duplicates are kept, and each copy is updated again on every
        /// UpdateHardware.
        /// </summary>
        readonly List<string> appIds;
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LoadMinimisedFunction", System.Diagnostics.SourceLevels.Information);
        static readonly BoolValueEventArgs defaultValue = BoolValueEventArgs.False;

        public LoadMinimisedFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends)
            : base(defaultValue, false)
        {
            appIds = new List<string>();
            SetFunctions(new SwitchGenericAssignerFunction(name, regularity, regular, index, legends, this), new ConsoleStorageGenericStorage(this), new NoGenericGrouping(this));
            GenericAssignerFunction.SetBaseColour(LedColourType.White);
        }

        public void RegisterByAppId(string appId)
        {
            PriroraAssert.Assert(NetworkComponentTypeHelper.CheckSystemStartSequencerIdExists(appId));
            // Applied before recording, so the new app matches the current value right away.
            UpdateAppCommandLineArg(appId);
            appIds.Add(appId);
        }

        void UpdateAppCommandLineArg(string appId)
        {
            // True gives Add and false gives Remove; with the default false, registering an app
            // sends Remove for -minimised.
            var action = CurrentBoolValue.BoolValue ? CommandLineArgAction.Add : CommandLineArgAction.Remove;
            SystemStartSequencerClient.Instance.ModifyAppCommandLineArg(appId, @"-minimised", action);
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "UpdateAppCommandLineArg: ModifyAppCommandLineArg has been called to " + action + " the command line argument -minimised for app " + appId);
        }

        protected override void UpdateHardware()
        {
            foreach (var appId in appIds)
            {
                UpdateAppCommandLineArg(appId);
            }
        }
    }
}
