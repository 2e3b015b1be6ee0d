using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;


namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
    /// <summary>
    /// View model for the telnet access.
    /// </summary>
    public class TelnetAccessViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Fields

        private readonly LedSwitchAssignerControlViewModel telnetAccess;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TelnetAccessViewModel"/> class.
        /// </summary>
        public TelnetAccessViewModel()
        {
            AddChildren(telnetAccess = new LedSwitchAssignerControlViewModel());
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the view model for the telnet access control.
        /// </summary>
        public LedSwitchAssignerControlViewModel TelnetAccess
        {
            get { return telnetAccess; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads controls within the specified scope
        /// </summary>
        /// <param name="assignerScope">The assigner scope.</param>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The control is built under the name "TelnetAccess" within the scope that the parent
            // passes in.
            UIFramework.Assigner.Extensions.BuildAssignerControls(assignerScope, new Dictionary<IBuildsAssignerControl, string>
            {
                { TelnetAccess, "TelnetAccess" }
            });
        }

        /// <summary>
        /// Called when the view model becomes attached to a view
        /// </summary>
        public override void FirstViewAttached()
        {
            base.FirstViewAttached();

            // Links the switch to the server-side TelnetAccess function while a view is showing
            // it.
            Assigner.TheAssigner.AssignById(TelnetAccess.ControlId,
                AssignerControlLocation.Native,
                new FunctionId("TelnetAccess", AssignerRegularity.AssignerApp, 0, 0),
                AssignerFunctionLocation.Server);
        }

        /// <summary>
        /// Called when the last view is detatched from the view model
        /// </summary>
        public override void LastViewDetached()
        {
            // Assigns NoFunction when the last view goes, so the switch no longer drives telnet
            // access while nothing is shown.
            Assigner.TheAssigner.AssignById(
                TelnetAccess.ControlId,
                AssignerControlLocation.Native,
                Assigner.TheAssigner.NoFunction.Id,
                AssignerFunctionLocation.Native);

            base.LastViewDetached();
        }

        #endregion
    }
}
