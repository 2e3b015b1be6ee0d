/*
 * Code-behind for the side-bar copy control: it keeps one subscription to the LinkMode of a
 * PathListLinkingAndCopyingViewModel data context and mirrors that mode into the copy popout,
 * which is shown only in SelectAndLink. The subscription is dropped on unload or data-context
 * change and re-added for the current context on load or after the change. The copy button either
 * reopens a closed popout while linking or flips LinkMode between SelectAndLink and FastSetup
 * through RequestSetValue, and any resulting ValueChanged then drives the popout.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.ViewModel.ChannelCopy;
using PRIRORA.NetworkTypes;
using Enums = PRIRORA.NetworkTypes;

namespace PRIRORA.ChannelView.Controls.Broadcast.SideBar
{
    /// <summary>
    /// Interaction logic for PathCopyView.xaml
    /// </summary>
    public partial class PathCopyView : UserControl
    {
        /// <summary>
        /// The view model whose LinkMode handler is attached; it is non-null exactly while
        /// subscribed, which also prevents subscribing twice.
        /// </summary>
        private PathListLinkingAndCopyingViewModel _lastViewmodel;

        private bool IsLink(Enums.PathLinkMode value)
        {
            return value == Enums.PathLinkMode.SelectAndLink;
        }

        public PathCopyView()
        {
            InitializeComponent();
        }

        private void PathCopyView_OnDataContextChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing from the old view model must come first, since AddTrackViewModel only
            // subscribes while _lastViewmodel is null.
            TrackViewModel(); // Out
            AddTrackViewModel(); // In
        }

        private void PathCopyView_OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            AddTrackViewModel();
            CopyPopoutInvoker.IsPresentingPopoutChanged += CopyPopoutInvoker_IsPresentingPopoutChanged;
        }

        private void PathCopyView_OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            TrackViewModel();
            CopyPopoutInvoker.IsPresentingPopoutChanged -= CopyPopoutInvoker_IsPresentingPopoutChanged;

        }

        private void CopyPopoutInvoker_IsPresentingPopoutChanged(object sender, BoolValueEventArgs e)
        {
        }

        private void PathCopyButton_OnClick(object sender,
            RoutedEventArgs e)
        {
            var vm = DataContext as PathListLinkingAndCopyingViewModel;
            if (vm != null)
            {
                // Example: in SelectAndLink with the popout closed, a click reopens it rather than
                // leaving link mode; a second click requests FastSetup.
                if (IsLink(vm.LinkMode.Value) && CopyPopoutInvoker.IsPresentingPopout == false)
                {
                    CopyPopoutInvoker.IsPresentingPopout = true;
                }
                else
                {
                    vm.LinkMode.RequestSetValue(IsLink(vm.LinkMode.Value)
                        ? Enums.PathLinkMode.FastSetup
                        : Enums.PathLinkMode.SelectAndLink);
                }
            }
        }

        private void AddTrackViewModel()
        {
            var viewModel = DataContext as PathListLinkingAndCopyingViewModel;
            if (viewModel != null)
            {
                if (_lastViewmodel == null)
                {
                    viewModel.LinkMode.ValueChanged += LinkMode_ValueChanged;
                    _lastViewmodel = viewModel;                    
                }
            }
        }

        private void TrackViewModel()
        {
            if (_lastViewmodel != null)
            {
                _lastViewmodel.LinkMode.ValueChanged -= LinkMode_ValueChanged;
                _lastViewmodel = null;
            }
        }

        private void LinkMode_ValueChanged(object sender, EventArgs e)
        {
            var vm = DataContext as PathListLinkingAndCopyingViewModel;
            if (vm != null)
            {
                // Any mode other than SelectAndLink closes the popout.
                CopyPopoutInvoker.IsPresentingPopout = IsLink(vm.LinkMode.Value);
            }
        }
    }
}
