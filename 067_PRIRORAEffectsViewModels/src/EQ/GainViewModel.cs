/*
 * Groups a gain label, a selectable gain fader and a fader value label as children. It builds them
 * in an assigner scope under the fixed names GainLabel, GainFader and GainFaderDisplay.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.EQ
{
    public class GainViewModel : ContainerViewModel, ILoadsInAssignerScope 
    {
        #region Constructor

        public GainViewModel()
        {
            AddChildren(Label = new LabelDisplayViewModel(), Value = new SelectableRealAssignerControlData(), ValueLabel = new LabelDisplayViewModel());
        }

        #endregion

        #region Properties

        public LabelDisplayViewModel Label { get; }

        public SelectableRealAssignerControlData Value { get; }

        public LabelDisplayViewModel ValueLabel { get; }
        
        #endregion

        #region ILoadsInAssignerScope Implementation

        /// <summary>
        /// Unlike the band controls, these names carry no number or prefix, so each maps to exactly
        /// one control name in a scope.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Label, "GainLabel" },
                { Value, "GainFader" },
                { ValueLabel, "GainFaderDisplay" },
            });
        }

        #endregion
    }
}
