/*
 * Groups the small-screen all-pass controls: seven direct children, a banner image path, and a
 * nested AllPassGraphControlViewModel. LoadInScope binds the seven by name. It then passes the
 * nested control, which has its own LoadInScope for its eight children, to ExtendAndLoad under the
 * key "AllPass.".
 */
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels.Other
{
    public class AllPassSmallScreenViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public AllPassSmallScreenViewModel()
        {
            AddChildren(
                AllPassSelected = new LedAssignerControlViewModel(),
                Frequency = new RealAssignerControlViewModel(),
                FrequencyLabel = new LabelDisplayViewModel(),
                QFactor = new RealAssignerControlViewModel(),
                QFactorLabel = new LabelDisplayViewModel(),
                Order = new LedSwitchAssignerControlViewModel(),
                Phase = new LedSwitchAssignerControlViewModel(),
                AllPassControl = new AllPassGraphControlViewModel());
        }

        /// <summary>
        /// Relative path with escaped backslashes; the getter returns the same constant string
        /// every time.
        /// </summary>
        public string AllPassImage { get { return "Other\\AllPass\\AllpassFilter_57_Banner.png"; } }

        public LedAssignerControlViewModel AllPassSelected { get; private set; }
        public RealAssignerControlViewModel Frequency { get; private set; }
        public LabelDisplayViewModel FrequencyLabel { get; private set; }
        public RealAssignerControlViewModel QFactor { get; private set; }
        public LabelDisplayViewModel QFactorLabel { get; private set; }
        public LedSwitchAssignerControlViewModel Order { get; private set; }
        public LedSwitchAssignerControlViewModel Phase { get; private set; }

        public AllPassGraphControlViewModel AllPassControl { get; private set; }

        public string OptionalInstancePrefix { get; set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // AllPassControl is left out here and handled below. Scope names use both the
            // "AllPass" and "Allpass" spellings and must match exactly as written.
            assignerScope.BuildAssignerControls
                (
                new Dictionary<IBuildsAssignerControl, string>
                {
                    {AllPassSelected, "AllPassSelected"},
                    {Frequency, "AllpassFBar"},
                    {FrequencyLabel, "AllpassFDisplay"},
                    {QFactor, "AllpassQBar"},
                    {QFactorLabel, "AllpassQDisplay"},
                    {Order, "AllPassOrder"},
                    {Phase, "AllPassPhi"}
                }
                );

            // "AllPass." is the key the nested graph control is registered under; AllPassViewModel
            // uses the same key for the same child type.
            assignerScope.ExtendAndLoad(new Dictionary<string, ILoadsInAssignerScope>
            {
                {"AllPass.", AllPassControl}
            });
        }
    }
}
