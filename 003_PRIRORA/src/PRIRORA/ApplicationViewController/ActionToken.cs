/*
 * Takes setup values arriving as assigner input and passes each one of the application-view setup
 * type to the shared ApplicationViewController's ReplaceDirectory. Any other value is only logged
 * as an error. The base starts with unknown input validity and dependent output validity, so this
 * function's own code sets neither.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.AssignerLib;

namespace PRIRORA.ApplicationViewController
{
    internal class ActionToken : AssignerFunction
    {
        private static readonly SeverityTraceSource This =
            new SeverityTraceSource("ApplicationViewSetupAssignerFunction");

        private readonly ApplicationViewController m_applicationViewController;

        public ActionToken(string longLabel, AssignerRegularity regularity, int index, int zone,
            ApplicationViewController applicationViewController)
            : base(
                longLabel, regularity, index, zone, DisplayAs.ApplicationViewSetup, null, InputValidity.Unknown,
                OutputValidity.Dependent, DisplayUnits.None)
        {
            m_applicationViewController = applicationViewController;
        }

        protected override void Input(ValueEventArgs e)
        {
            This.TraceEvent(TraceEventType.Information, 0, "Application View setup received {0}", e);

            // The `as` cast gives null for any other ValueEventArgs subtype, so a mistyped value
            // is logged instead of throwing, and nothing reaches the controller.
            var result = e as ApplicationViewControllerArgs.ApplicationViewSetupValueEventArgs;
            if (result != null)
                m_applicationViewController.ReplaceDirectory(result);
            else
                This.TraceEvent(TraceEventType.Error, 0, "Input Error, value received was {0}",
                    e.ToDisplayString());
        }
    }
}
