/*
 * Holds a channel's stereo-input controls and binds them to an assigner scope by name: one balance
 * value and four LED switches for mono left, mono right, mono left plus right and left/right
 * reverse. The constructor creates each control, stores it in its property and registers it as a
 * child in one step. LoadInScope then pairs each control with its scope name.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.Channel
{
    public sealed class StereoInputViewModel :
        ContainerViewModel, ILoadsInAssignerScope
    {
        public StereoInputViewModel()
        {
            // Each assignment inside the call sets the property and also yields that same object,
            // so the registered children are the instances the properties expose.
            AddChildren(
                                Balance = new SelectableRealAssignerControlData(),
                                MonoLeft = new LedSwitchAssignerControlViewModel(),
                                MonoRight = new LedSwitchAssignerControlViewModel(),
                                MonoLeftAndRight = new LedSwitchAssignerControlViewModel(),
                                LeftRightReverse = new LedSwitchAssignerControlViewModel()
                                );
        }

        #region Controls
        public SelectableRealAssignerControlData Balance { get; private set;}
        public LedSwitchAssignerControlViewModel MonoLeft { get; private set; }
        public LedSwitchAssignerControlViewModel MonoRight { get; private set; }
        public LedSwitchAssignerControlViewModel MonoLeftAndRight { get; private set; }
        public LedSwitchAssignerControlViewModel LeftRightReverse { get; private set; }
        #endregion



        public void LoadInScope(AssignerScope assignerScope)
        {
            // The strings are the names used in the scope, and some differ from the property
            // names, such as "MonoL+R" for MonoLeftAndRight.
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                {
                    {Balance, "Balance"},
                    {MonoLeft, "MonoL"},
                    {MonoRight, "MonoR"},
                    {MonoLeftAndRight, "MonoL+R"},
                    {LeftRightReverse, "LeftRightReverse"},
                });

        }
	}
}
