/*
 * Holds the two Q-mode LED switches, proportional and constant. Both are created and registered as
 * children in the constructor. Loading into an assigner scope binds each switch to a fixed control
 * name in one call. The class keeps no state of its own beyond the two switch references, which
 * are set once and never replaced.
 */
namespace PRIRORA.Effects.ViewModels.EQ
{
    using System.Collections.Generic;

    using PRIRORA.UIFramework.Assigner;

    public sealed class QOptionsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Fields

        private readonly LedSwitchAssignerControlViewModel constantQSwitch;

        private readonly LedSwitchAssignerControlViewModel proportionalQSwitch;

        #endregion

        #region Constructors and Destructors

        public QOptionsViewModel()
        {
            // Proportional is added before constant. The fields are readonly, so these two
            // instances are the only switches the properties can ever return.
            this.AddChildren(
                new[]
                    {
                        this.proportionalQSwitch = new LedSwitchAssignerControlViewModel(), 
                        this.constantQSwitch = new LedSwitchAssignerControlViewModel()
                    });
        }

        #endregion

        #region Public Properties

        public LedSwitchAssignerControlViewModel ConstantQSwitch
        {
            get
            {
                return this.constantQSwitch;
            }
        }

        public LedSwitchAssignerControlViewModel ProportionalQSwitch
        {
            get
            {
                return this.proportionalQSwitch;
            }
        }

        #endregion

        #region Public Methods and Operators

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Each switch is a separate instance used as a key, paired with its control name. The
            // scope builds both controls from this one map, "ConstButton" for constant Q and
            // "PropButton" for proportional Q.
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                    {
                        { this.ConstantQSwitch, "ConstButton" }, 
                        { this.ProportionalQSwitch, "PropButton" }
                    });
        }

        #endregion
    }
}
