using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using ApplicationViewControllerArgs = PRIRORA.NetworkTypes.ApplicationViewControllerArgs;

namespace ApplicationViewController
{
    /// <summary>
    /// Control to handle incoming registrations from applications
    /// </summary>
    internal class ApplicationViewRegistrationAssignerFunction : AssignerFunction
    {
        private readonly PRIRORA.ApplicationViewController.ApplicationViewController applicationViewController;

        /// <summary>
        /// Constructor
        /// </summary>
        public ApplicationViewRegistrationAssignerFunction(string name, AssignerRegularity type, int index, int subIndex, PRIRORA.ApplicationViewController.ApplicationViewController applicationViewController)
            : base(name, type, index, subIndex, DisplayAs.Complicated, null, InputValidity.Valid, OutputValidity.NotValid, DisplayUnits.Units, LedColourType.Red, true)
        {
            this.applicationViewController = applicationViewController;

            //// This element doesn't appear on any panel, so it can receive events meant for any display panel type in existance
            //// See VocaIP 1016

            ExcludeFromTouchTerminalCommand();
        }

        #region source
        private static readonly SeverityTraceSource SessionStore = new SeverityTraceSource("ApplicationViewRegistrationAssignerFunction");
        #endregion

        #region function source handling and overrides
        /// <summary>
        /// Handle a registration received from an application and pass it on to the application view controller
        /// </summary>
        /// <param name="e"></param>
        protected override void Input(ValueEventArgs e)
        {
            SessionStore.TraceEvent(TraceEventType.Information, 0, "Application View registration received {0}", e);
            var args = e as ApplicationViewControllerArgs.ApplicationViewDisplayValueEventArgs;
            // Only display registrations are forwarded; any other type is traced as an error.
            if (args != null)
                applicationViewController.UpdateApplicationList(args);
            else
                SessionStore.TraceEvent(TraceEventType.Error, 0, "Error: the supplied arguments are null");

        }

        /// <summary>
        /// Do nothing.
        /// </summary>
        /// <param name="e"></param>
        public override void SendToDisplays(ValueEventArgs e)
        {
        }
        #endregion
    }
}
