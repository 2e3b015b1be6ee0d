/*
 * Acts as both the selection manager and its only selection bank for the channel strips in
 * StripsPanel. While loaded it attaches to a StripsViewModel from the DataContext and watches the
 * path-list link mode. When that mode becomes Disabled, the remembered last selected strip is
 * cleared. Detaching first forces the mode to Disabled, so the clearing also happens when the view
 * model changes or the view unloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.ViewModel.Channel;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
    public partial class ChannelStripsView : UserControl, ISelectionManager, ISelectionBank
    {
        private StripsViewModel mInstance;
        private ISelectionStrip _lastSelectedStrip;

        IEnumerable<ISelectionBank> ISelectionManager.Banks
        {
            get
            {
                // Only one bank, this view.
                yield return this;
            }
        }

        ISelectionStrip ISelectionManager.LastSelectedStrip
        {
            get => _lastSelectedStrip;
            set => _lastSelectedStrip = value;
        }

        /// <summary>
        /// Read live from the panel's children, so strips added or removed later are included;
        /// children that are not ISelectionStrip are skipped.
        /// </summary>
        IEnumerable<ISelectionStrip> ISelectionBank.Strips => StripsPanel.Children.OfType<ISelectionStrip>();

        public ChannelStripsView()
        {
            InitializeComponent();

            // Called after InitializeComponent, so StripsPanel and its children from the XAML
            // already exist.
            SelectionManagerExtensions.ConfigureManagedStrips(this);
        }

        private void AttachViewModel()
        {
            // Attaches only to a StripsViewModel and only when none is attached yet; any other
            // DataContext leaves the view detached.
            if (DataContext is StripsViewModel context && mInstance == null) {
                mInstance = context;
                mInstance.SideBar.PathListLinking.LinkMode.ValueChanged += LinkMode_ValueChanged;
            }
        }

        private void DetachViewModel() {
            if (mInstance != null) {
                // Detaching requests link mode Disabled before unsubscribing, so the handler can still
                // see that change and clear the last selected strip.
                mInstance.SideBar.PathListLinking.LinkMode.RequestSetValue(PathLinkMode.Disabled);
                mInstance.SideBar.PathListLinking.LinkMode.ValueChanged -= LinkMode_ValueChanged;
                mInstance = null;
            }
        }

        private void ChannelStripsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detach comes first, so moving to a new view model moves the ValueChanged
            // subscription and resets the old link mode.
            DetachViewModel();
            AttachViewModel();
        }

        private void ChannelStripsView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            DetachViewModel();
            // Undoes what OnLoaded adds, so DataContext changes are ignored while the view is
            // unloaded.
            DataContextChanged -= ChannelStripsView_DataContextChanged;
        }

        private void ChannelStripsView_OnLoaded(object sender, RoutedEventArgs e)
        {
            AttachViewModel();
            DataContextChanged += ChannelStripsView_DataContextChanged;
        }

        private void LinkMode_ValueChanged(object sender, EventArgs e)
        {
            // mInstance is non-null here because the handler is removed before mInstance is
            // cleared.
            if (mInstance.SideBar.PathListLinking.LinkMode.Value == PathLinkMode.Disabled) {
                ((ISelectionManager)this).LastSelectedStrip = null;
            }
        }
    }
}
