/*
 * Passes application-view select values arriving as assigner input to the shared
 * ApplicationViewController's OpenDeployment, and logs a value of any other type as an error.
 * Unlike the setup counterpart, its base starts with valid output instead of dependent.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.AssignerLib;

namespace PRIRORA.ApplicationViewController
{
    internal class ActivatorTree : AssignerFunction
    {
        private static readonly SeverityTraceSource This =
            new SeverityTraceSource("ApplicationViewSelectAssignerFunction");

        private readonly ApplicationViewController m_applicationViewController;

        public ActivatorTree(string longLabel, AssignerRegularity regularity, int index, int zone,
            ApplicationViewController applicationViewController)
            : base(
                longLabel, regularity, index, zone, DisplayAs.ApplicationViewSelect, null, InputValidity.Unknown,
                OutputValidity.Valid, DisplayUnits.None)
        {
            m_applicationViewController = applicationViewController;
        }

        protected override void Input(ValueEventArgs e)
        {
            This.TraceEvent(TraceEventType.Information, 0, "Application View Select received {0}", e);

            // A value of the wrong type comes back null from the cast, so it is reported through
            // e.ToDisplayString() and never reaches OpenDeployment.
            var result = e as ApplicationViewControllerArgs.ApplicationViewSelectValueEventArgs;
            if (result != null)
                m_applicationViewController.OpenDeployment(result);
            else
                This.TraceEvent(TraceEventType.Error, 0, "Input Error, value received was {0}",
                    e.ToDisplayString());
        }
    }
}
