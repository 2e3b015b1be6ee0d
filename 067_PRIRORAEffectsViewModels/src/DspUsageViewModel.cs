/*
 * Holds a real-valued assigner control and a label display, registers both as children, and when
 * loaded in an assigner scope builds them under the names "DspUsageBar" and "DspUsageLabel".
 */
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels
{
    public class DspUsageViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly RealAssignerControlViewModel value = new RealAssignerControlViewModel();
        private readonly LabelDisplayViewModel displayString = new LabelDisplayViewModel();

        public DspUsageViewModel()
        {
            // Both controls exist from construction, so Value and DisplayString are never null,
            // even before LoadInScope runs.
            this.AddChildren(
                this.value,
                this.displayString
            );
        }

        public RealAssignerControlViewModel Value
        {
            get
            {
                return this.value;
            }
        }

        public LabelDisplayViewModel DisplayString
        {
            get
            {
                return this.displayString;
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Each control is a separate key paired with the name the scope builds it from, so the
            // scope receives both controls in one call.
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                {
                    { this.Value, "DspUsageBar" },
                    { this.DisplayString, "DspUsageLabel" }
                });
        }
    }
}
