/*
 * Groups four on/off switches for channel-view behaviour into one container. The constructor
 * creates the switches and registers them as children. LoadInScope pairs each switch with a
 * setting key in the given assigner scope. IsOptionAvailable separately decides whether the
 * options are offered at all, using design-mode, screen-configuration and console-pretend flags.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class ChannelViewOptionsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly LedSwitchAssignerControlViewModel _restrictChannelView;
        private readonly LedSwitchAssignerControlViewModel _anchorChannelView;
        private readonly LedSwitchAssignerControlViewModel _userKeyScreenSelectionLeft;
        private readonly LedSwitchAssignerControlViewModel _userKeyScreenSelectionRight;

        public ChannelViewOptionsViewModel()
        {
            // Each assignment inside the AddChildren arguments both stores a switch in its
            // readonly field and registers it as a child, so the fields and the child list hold
            // the same four objects.
            AddChildren(
                _restrictChannelView = new LedSwitchAssignerControlViewModel(),
                _anchorChannelView = new LedSwitchAssignerControlViewModel(),
                _userKeyScreenSelectionLeft = new LedSwitchAssignerControlViewModel(),
                _userKeyScreenSelectionRight = new LedSwitchAssignerControlViewModel()
                );
        }

        public LedSwitchAssignerControlViewModel RestrictChannelViewOption
        {
            get { return _restrictChannelView; }
        }

        public LedSwitchAssignerControlViewModel AnchorChannelViewOption
        {
            get { return _anchorChannelView; }
        }

        public LedSwitchAssignerControlViewModel UserKeyScreenSelectionLeft
        {
            get
            {
                return _userKeyScreenSelectionLeft;
            }
        }

        public LedSwitchAssignerControlViewModel UserKeyScreenSelectionRight
        {
            get
            {
                return _userKeyScreenSelectionRight;
            }
        }

        public bool IsOptionAvailable
        {
            get
            {
                // This is false whenever the code runs in a designer. Otherwise it is true if the
                // screen configuration has a HomeScreen type or the process pretends to be on a
                // console. Both ProcessUtil classes carry full namespaces because both namespaces
                // are imported, and the short name would be ambiguous.
                return !PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode &&
                       (ScreenConfiguration.Instance.HasScreenType(ScreenID.HomeScreen) ||
                        PRIRORA.TempestUtils.ProcessUtil.PretendOnAConsole);
            }
        }

        #region ILoadsInAssignerScope Members

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The four keys match the property names exactly, with no prefix added here.
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                    {
                        {RestrictChannelViewOption, "RestrictChannelView"},
                        {AnchorChannelViewOption, "AnchorChannelView"},
                        {UserKeyScreenSelectionLeft, "UserKeyScreenSelectionLeft"},
                        {UserKeyScreenSelectionRight, "UserKeyScreenSelectionRight"},

                    }
                );
        }

        #endregion
    }
}
