/*
 * Receives application registration messages as assigner input and passes each one of the
 * display-value type to the controller's UpdateApplicationList. Any other value is logged as an
 * error. The function is never displayed and is excluded from touch-terminal commands. Its empty
 * SendToDisplays override means nothing is sent to displays.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.AssignerLib;

namespace PRIRORA.ApplicationViewController
{
    internal class TreeNodeDictionary : AssignerFunction
    {
        private static readonly SeverityTraceSource This =
            new SeverityTraceSource("ApplicationViewDisplayAssignerFunction");

        private readonly ApplicationViewController m_applicationViewController;

        public TreeNodeDictionary(string longLabel, AssignerRegularity regularity, int index, int zone,
            ApplicationViewController applicationViewController)
            : base(
                longLabel, regularity, index, zone, DisplayAs.NotDisplayed, null, InputValidity.Unknown,
                OutputValidity.Dependent, DisplayUnits.None)
        {
            m_applicationViewController = applicationViewController;

            ExcludeFromTouchTerminalCommand();
        }

        protected override void Input(ValueEventArgs e)
        {
            This.TraceEvent(TraceEventType.Information, 0, "Application View registration received {0}", e);

            // A null value or one of another type both yield null here, and both get the same
            // error message.
            var result = e as ApplicationViewControllerArgs.ApplicationViewDisplayValueEventArgs;
            if (result != null)
                m_applicationViewController.UpdateApplicationList(result);
            else
                This.TraceEvent(TraceEventType.Error, 0, "Error: the supplied arguments are null");
        }

        public override void SendToDisplays(ValueEventArgs e)
        {
            // Do nothing
        }
    }
}
