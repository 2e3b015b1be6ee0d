/*
 * Groups an LED switch control and two label displays as children of one container view model.
 * When it is loaded into an assigner scope, it hands all three to that scope to be built, each
 * paired with a fixed string name.
 */
using System.Collections.Generic;

namespace PRIRORA.UIFramework.Assigner
{
    public class SoftKeyLedSwitchAndLabelAssignerControlViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private LedSwitchAssignerControlViewModel switchControl;
        private LabelDisplayViewModel displayName;
        private LabelDisplayViewModel displayIndex;

        public SoftKeyLedSwitchAndLabelAssignerControlViewModel()
        {
            // The three children are created once here and the property setters are private, so
            // the instances registered with AddChildren are the same ones LoadInScope later passes
            // to the scope.
            AddChildren(Switch = new LedSwitchAssignerControlViewModel(),
                        DisplayName = new LabelDisplayViewModel(),
                        DisplayIndex = new LabelDisplayViewModel());
        }

        public LedSwitchAssignerControlViewModel Switch
        {
            get
            {
                return switchControl;
            }
            private set
            {
                switchControl = value;
            }
        }

        public LabelDisplayViewModel DisplayName
        {
            get
            {
                return displayName;
            }
            private set
            {
                displayName = value;
            }
        }

        public LabelDisplayViewModel DisplayIndex
        {
            get
            {
                return displayIndex;
            }
            private set
            {
                displayIndex = value;
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Each string equals the name of the property holding that child, and the keys are
            // three distinct instances, so the dictionary initializer cannot hit a duplicate key.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                                                {
                                                    { Switch, "Switch" },
                                                    { DisplayName, "DisplayName" },
                                                    { DisplayIndex, "DisplayIndex" },
                                                });
        }
    }
}
