/*
 * Code-behind for a link button and popout that switch path linking between Disabled, Auto and
 * Manual on the bound linking view model. A short press turns linking on or off, and a
 * press-and-hold flips the popout and may pick a mode. Each later mode change coming back from the
 * view model resizes or closes the popout. The LinkMode subscription is tracked in PreviousModel:
 * it is attached on Loaded or a DataContext change and detached on Unloaded or before a new
 * DataContext is hooked.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.ViewModel.ChannelCopy;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Broadcast.SideBar
{
    public partial class PathLinkView : UserControl
    {
        #region Overrides

        #endregion

        public PathLinkView()
        {
            InitializeComponent();
        }

        #region Data Members

        /// <summary>
        /// Popout heights passed to SetPopoutWindowHeightAndOffset: the tall one for Manual mode
        /// (fast setup) and the short one for Auto.
        /// </summary>
        public const double FastSetupWindowHeight = 900;
        public const double PathLinkWindowHeight = 102;

        #endregion

        #region Properties

        #endregion

        #region Construction / Destruction

        #endregion

        #region Control Event Processing

        /// <summary>
        /// True only for Manual or Auto, that is whenever linking is active; Disabled and any other
        /// value give false.
        /// </summary>
        private bool SaveConfig(PathLinkMode mode)
        {
            return mode == PathLinkMode.Manual || mode == PathLinkMode.Auto;
        }

        private void DeployFunction()
        {
            PathListLinkingAndCopyingViewModel viewModel = DataContext as PathListLinkingAndCopyingViewModel;
            // The PreviousModel check stops a second subscription when Loaded and
            // DataContextChanged both run this for the same model.
            if (viewModel != null  && PreviousModel == null)
            {
                viewModel.LinkMode.ValueChanged += LinkMode_ValueChanged;
                PreviousModel = viewModel;
            }
        }

        private void ListDeployment()
        {
            if (PreviousModel != null)
            {
                PreviousModel.LinkMode.ValueChanged -= LinkMode_ValueChanged;
                PreviousModel = null;
            }
        }

        private void PathLinkView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhook the old model first so its mode changes stop driving this view, then hook the
            // new one.
            ListDeployment();
            DeployFunction();
        }

        private void PathLinkView_OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            DeployFunction();
            LinkPopoutInvoker.IsPresentingPopoutChanged += LinkPopoutInvoker_IsPresentingPopoutChanged;
        }

        private void PathLinkView_OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Removing both handlers leaves the view model's event and the invoker holding no
            // reference to this view after it unloads.
            ListDeployment();
            LinkPopoutInvoker.IsPresentingPopoutChanged -= LinkPopoutInvoker_IsPresentingPopoutChanged;
        }

        private void LinkPopoutInvoker_IsPresentingPopoutChanged(object sender, BoolValueEventArgs e)
        {
        }
        // If you press down on a link button and then release without a hold, you toggle link mode
        private void PathLinkButton_OnPressReleased(object sender, RoutedEventArgs e)
        {
            PathListLinkingAndCopyingViewModel viewModel = DataContext as PathListLinkingAndCopyingViewModel;
            if (viewModel != null)
            {
                // Toggle: Manual or Auto requests Disabled, and Disabled requests Auto, so a short
                // press never selects Manual.
                viewModel.LinkMode.RequestSetValue(SaveConfig(viewModel.LinkMode.Value) ? PathLinkMode.Disabled : PathLinkMode.Auto);
            }
        }

        // If you press and hold on the link button, you toggle the popup (as well as toggling link mode if link mode is currently off)
        private void PathLinkButton_OnHoldReleased(object sender, RoutedEventArgs e)
        {
            PathListLinkingAndCopyingViewModel viewModel = DataContext as PathListLinkingAndCopyingViewModel;
            if (viewModel != null)
            {
                LinkPopoutInvoker.IsPresentingPopout = !LinkPopoutInvoker.IsPresentingPopout;
                // The mode changes only when linking is off or fast setup is expanded; for
                // example, Auto with fast setup expanded requests Manual, while Auto or Manual
                // with it collapsed stays unchanged.
                if (!SaveConfig(viewModel.LinkMode.Value) || viewModel.FastSetupExpanded)
                    viewModel.LinkMode.RequestSetValue(viewModel.FastSetupExpanded ? PathLinkMode.Manual : PathLinkMode.Auto);
            }
        }

        private void LinkMode_ValueChanged(object sender, System.EventArgs e)
        {
            PathListLinkingAndCopyingViewModel viewModel = DataContext as PathListLinkingAndCopyingViewModel;
            if (viewModel != null)
            {
                // Leaving active linking closes the popout; Manual and Auto resize it to the
                // fast-setup or path-link height with zero offsets.
                if (!SaveConfig(viewModel.LinkMode.Value))
                    LinkPopoutInvoker.IsPresentingPopout = false;
                else if (viewModel.LinkMode.Value == PathLinkMode.Manual)
                    LinkPopoutInvoker.SetPopoutWindowHeightAndOffset(FastSetupWindowHeight, 0, 0);
                else if (viewModel.LinkMode.Value == PathLinkMode.Auto)
                    LinkPopoutInvoker.SetPopoutWindowHeightAndOffset(PathLinkWindowHeight, 0, 0);
            }
        }
        #endregion

        #region Event Handling
        #endregion

        #region Methods
        #endregion

        #region Animations

        #endregion

        /// <summary>
        /// View model whose LinkMode.ValueChanged is currently hooked; null means no subscription
        /// is held.
        /// </summary>
        private PRIRORA.ViewModel.ChannelCopy.PathListLinkingAndCopyingViewModel PreviousModel;
    }
}
