/*
 * A push-button assigner function that asks the start sequencer to start one application. A press
 * lights the display and calls StartApp. That call always adds -restoreWindow, and it adds or
 * removes -minimised according to the shared LoadMinimisedFunction's current value. A release
 * turns the display off. Input that is not a switch value is only traced as an error.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.SystemStartSequencerService;

namespace PRIRORA.AppManager.Functions
{
    public class AppLauncherFunction : AssignerFunction
    {
        readonly string appIdentifier;
        readonly LoadMinimisedFunction loadMinimised;

        public AppLauncherFunction(string funcName, string appId, string[] legends, LoadMinimisedFunction loadMinimisedFunction)
            : base(funcName, AssignerRegularity.Local, 0, 0, DisplayAs.PushButton, null, InputValidity.Secure, OutputValidity.Secure, DisplayUnits.On, LedColourType.Green)
        {
            loadMinimised = loadMinimisedFunction;
            appIdentifier = appId;
            AddLegends(legends);
        }

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(AppLauncherFunction));

        protected override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs)
            {
                // Switch values other than Press and Release fall through and do nothing.
                if (e == SwitchValueEventArgs.Press)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "the app launcher function input was fired receiving: id={0} event={1}", appIdentifier, e);

                    SendToDisplays(LedValueEventArgs.On);
                    // The minimised setting is read at each press, so a change takes effect on the
                    // next start: true gives Add and false gives Remove.
                    var minimisedArgAction = loadMinimised.CurrentBoolValue.BoolValue ? CommandLineArgAction.Add : CommandLineArgAction.Remove;

                    var CommandLineArgAndActionPairs = new List<CommandLineArgAndActionPair>()
                    {
                        new CommandLineArgAndActionPair { Arg = @"-restoreWindow", Action = CommandLineArgAction.Add },
                        new CommandLineArgAndActionPair { Arg = @"-minimised", Action = minimisedArgAction }
                    };

                    // Both pairs are passed in this order, with the identifier given at
                    // construction.
                    SystemStartSequencerClient.Instance.StartApp(appIdentifier, CommandLineArgAndActionPairs);
                }
                else if (e == SwitchValueEventArgs.Release)
                {
                    SendToDisplays(LedValueEventArgs.Off);
                }
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Input was expecting SwitchValueEventArgs but instead received {0}", e);
            }
        }
    }
}
