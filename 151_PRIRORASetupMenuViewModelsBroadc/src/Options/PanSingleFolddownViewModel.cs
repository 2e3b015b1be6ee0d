/*
 * Holds the settings for one pan folddown: six gain values, each a
 * DisplayStringAndRealValueViewModel loaded under two names, and three LED switch controls named
 * for stereo folddown overall gain at 0 dB, -3 dB and -6 dB. The constructor creates all nine and
 * registers them as children through private setters, so the set of controls is fixed after
 * construction. LoadInScope binds the gains by name and then builds the three switches in the
 * given scope. PanFolddownsViewModel loads this class twice, under the "Default." and
 * "Alternative." prefixes.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public sealed class PanSingleFolddownViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Assigned only by the constructor through private setters, so none of the nine child
        /// fields is null after construction.
        /// </summary>
        private DisplayStringAndRealValueViewModel centreGain;
        private DisplayStringAndRealValueViewModel surroundGain;
        private DisplayStringAndRealValueViewModel sideToFrontGain;
        private DisplayStringAndRealValueViewModel sideToRearGain;
        private DisplayStringAndRealValueViewModel topToBottomGain;
        private DisplayStringAndRealValueViewModel surroundFolddownOverallGain;
        /// <summary>
        /// Three separate switch controls; nothing in this class links them to one another.
        /// </summary>
        private LedSwitchAssignerControlViewModel stereoFolddownOverallGain0dB;
        private LedSwitchAssignerControlViewModel stereoFolddownOverallGainMinus3dB;
        private LedSwitchAssignerControlViewModel stereoFolddownOverallGainMinus6dB;

        public PanSingleFolddownViewModel()
        {
            // Setting through the properties inside the argument list fills each backing field
            // before AddChildren receives the nine controls.
            AddChildren(
                CentreGain = new DisplayStringAndRealValueViewModel(),
                SurroundGain = new DisplayStringAndRealValueViewModel(),
                SideToFrontGain = new DisplayStringAndRealValueViewModel(),
                SideToRearGain = new DisplayStringAndRealValueViewModel(),
                TopToBottomGain = new DisplayStringAndRealValueViewModel(),
                SurroundFolddownOverallGain = new DisplayStringAndRealValueViewModel(),
                StereoFolddownOverallGain0dB = new LedSwitchAssignerControlViewModel(),
                StereoFolddownOverallGainMinus3dB = new LedSwitchAssignerControlViewModel(),
                StereoFolddownOverallGainMinus6dB = new LedSwitchAssignerControlViewModel());
        }

        /// <summary>
        /// The private setter lets outside code read but not replace the child that was registered
        /// in AddChildren.
        /// </summary>
        public DisplayStringAndRealValueViewModel CentreGain
        {
            get { return centreGain; }
            private set { centreGain = value; }
        }

        public DisplayStringAndRealValueViewModel SurroundGain
        {
            get { return surroundGain; }
            private set { surroundGain = value; }
        }

        public DisplayStringAndRealValueViewModel SideToFrontGain
        {
            get { return sideToFrontGain; }
            private set { sideToFrontGain = value; }
        }

        public DisplayStringAndRealValueViewModel SideToRearGain
        {
            get { return sideToRearGain; }
            private set { sideToRearGain = value; }
        }

        public DisplayStringAndRealValueViewModel TopToBottomGain
        {
            get { return topToBottomGain; }
            private set { topToBottomGain = value; }
        }

        public DisplayStringAndRealValueViewModel SurroundFolddownOverallGain 
        {
            get { return surroundFolddownOverallGain; }
            private set { surroundFolddownOverallGain = value; }
        }

        public LedSwitchAssignerControlViewModel StereoFolddownOverallGain0dB
        {
            get { return stereoFolddownOverallGain0dB; }
            private set { stereoFolddownOverallGain0dB = value; }
        }

        public LedSwitchAssignerControlViewModel StereoFolddownOverallGainMinus3dB
        {
            get { return stereoFolddownOverallGainMinus3dB; }
            private set { stereoFolddownOverallGainMinus3dB = value; }
        }

        public LedSwitchAssignerControlViewModel StereoFolddownOverallGainMinus6dB 
        {
            get { return stereoFolddownOverallGainMinus6dB; }
            private set { stereoFolddownOverallGainMinus6dB = value; }
        }

        /// <summary>
        /// Each gain is loaded under its property name and that name plus "Text", for example
        /// "CentreGain" and "CentreGainText". Because nameof ties these names to the property
        /// names, renaming a property renames its scope entries.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            CentreGain.LoadInScope(assignerScope, nameof(CentreGain), nameof(CentreGain) + "Text");
            SurroundGain.LoadInScope(assignerScope, nameof(SurroundGain), nameof(SurroundGain) + "Text");
            SideToFrontGain.LoadInScope(assignerScope, nameof(SideToFrontGain), nameof(SideToFrontGain) + "Text");
            SideToRearGain.LoadInScope(assignerScope, nameof(SideToRearGain), nameof(SideToRearGain) + "Text");
            TopToBottomGain.LoadInScope(assignerScope, nameof(TopToBottomGain), nameof(TopToBottomGain) + "Text");
            SurroundFolddownOverallGain.LoadInScope(assignerScope, nameof(SurroundFolddownOverallGain), nameof(SurroundFolddownOverallGain) + "Text");
            // The switches are built after the six gains, under their own property names. Each
            // appears once as a dictionary key, since Dictionary.Add would throw on a duplicate.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {StereoFolddownOverallGain0dB, nameof(StereoFolddownOverallGain0dB)},
                {StereoFolddownOverallGainMinus3dB, nameof(StereoFolddownOverallGainMinus3dB)},
                {StereoFolddownOverallGainMinus6dB, nameof(StereoFolddownOverallGainMinus6dB)}
            });
        }
    }
}
