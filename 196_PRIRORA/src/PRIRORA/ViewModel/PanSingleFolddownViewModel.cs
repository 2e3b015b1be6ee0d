/*
 * Describes a fold-down pan section as three gain displays and three LED switches, all registered
 * as children by the constructor. LoadInScope works in the caller's scope without extending it.
 * Each gain display loads itself with two names: its property name and a matching name ending in
 * "Text". The three switches are then built together from a name dictionary. The gain displays are
 * not in that dictionary, so their wiring depends only on their own LoadInScope calls.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
    /// <summary>
    /// The ViewModel that describes per-channel panning for multichannel mixes being folded down to stereo.
    /// </summary>
    public sealed class PanSingleFolddownViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Private Fields

        private DisplayStringAndRealValueViewModel _centreGain;
        private DisplayStringAndRealValueViewModel _surroundGain;
        private DisplayStringAndRealValueViewModel _surroundFolddownOverallGain;
        private LedSwitchAssignerControlViewModel _stereoFolddownOverallGain0dB;
        private LedSwitchAssignerControlViewModel _stereoFolddownOverallGainMinus3dB;
        private LedSwitchAssignerControlViewModel _stereoFolddownOverallGainMinus6dB;

        #endregion //Private Fields

        #region Constructors

        /// <summary>
        /// Each assignment in the argument list stores the new view model and also passes it on, so
        /// all six properties are set before AddChildren runs.
        /// </summary>
        public PanSingleFolddownViewModel() =>
            AddChildren(
                CentreGain = new DisplayStringAndRealValueViewModel(),
                SurroundGain = new DisplayStringAndRealValueViewModel(),
                SurroundFolddownOverallGain = new DisplayStringAndRealValueViewModel(),
                StereoFolddownOverallGain0dB = new LedSwitchAssignerControlViewModel(),
                StereoFolddownOverallGainMinus3dB = new LedSwitchAssignerControlViewModel(),
                StereoFolddownOverallGainMinus6dB = new LedSwitchAssignerControlViewModel());

        #endregion Constructors

        #region Public Properties

        public DisplayStringAndRealValueViewModel CentreGain
        {
            get => _centreGain;
            private set => _centreGain = value;
        }

        public DisplayStringAndRealValueViewModel SurroundGain
        {
            get => _surroundGain;
            private set => _surroundGain = value;
        }

        public DisplayStringAndRealValueViewModel SurroundFolddownOverallGain
        {
            get => _surroundFolddownOverallGain;
            private set => _surroundFolddownOverallGain = value;
        }

        public LedSwitchAssignerControlViewModel StereoFolddownOverallGain0dB
        {
            get => _stereoFolddownOverallGain0dB;
            private set => _stereoFolddownOverallGain0dB = value;
        }

        public LedSwitchAssignerControlViewModel StereoFolddownOverallGainMinus3dB
        {
            get => _stereoFolddownOverallGainMinus3dB;
            private set => _stereoFolddownOverallGainMinus3dB = value;
        }

        public LedSwitchAssignerControlViewModel StereoFolddownOverallGainMinus6dB
        {
            get => _stereoFolddownOverallGainMinus6dB;
            private set => _stereoFolddownOverallGainMinus6dB = value;
        }

        #endregion //Public Properties

        #region Public Methods

        /// <summary>
        /// No Extend call is made here, so every name is resolved in whatever scope the caller
        /// passes in. A caller that wants a prefix must extend the scope first.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // For example, CentreGain receives "CentreGain" and "CentreGainText". The other two
            // displays follow the same pattern of property name plus "Text".
            CentreGain.LoadInScope(assignerScope, nameof(CentreGain), "CentreGainText");
            SurroundGain.LoadInScope(assignerScope, nameof(SurroundGain), "SurroundGainText");
            SurroundFolddownOverallGain.LoadInScope(assignerScope, nameof(SurroundFolddownOverallGain), "SurroundFolddownOverallGainText");

            // The switches are keyed by their own property names, so renaming one of those
            // properties changes the control name it is built from.
            Extensions.BuildAssignerControls(
                assignerScope,
                new Dictionary<IBuildsAssignerControl, string>
                {
                    {StereoFolddownOverallGain0dB, nameof(StereoFolddownOverallGain0dB)},
                    {StereoFolddownOverallGainMinus3dB, nameof(StereoFolddownOverallGainMinus3dB)},
                    {StereoFolddownOverallGainMinus6dB, nameof(StereoFolddownOverallGainMinus6dB)}
                });
        }

        #endregion //Public Methods
    }
}
