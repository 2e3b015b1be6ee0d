/*
 * Presents one channel strip bound to a StripViewModel and turns mouse and touch presses into
 * strip selection and details requests. When the DataContext is set, it subscribes to the view
 * model's bar-visibility, selected-LED and switch-combiner events and redraws selectionPanel's
 * mask on that panel's own dispatcher. Presses choose between direct selection through the switch
 * combiner and managed selection through the assigned ISelectionManager, depending on the path
 * link mode. A press on a details panel that comes soon enough after the previous panel press
 * raises the bubbling ShowDetailsRequested event.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips;
using PRIRORA.ChannelView.Controls.Common;
using PRIRORA.GUIUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.Utils.NativeInterop.Win32;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.Channel;
using PRIRORA.WpfCustomControls;
using PRIRORA.TempestUtils;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
    public partial class ChannelStripView : ISelectionStrip
    {
        /// <summary>
        /// Bubbling, so an ancestor element can handle a details request from any strip.
        /// </summary>
        public static readonly RoutedEvent ShowDetailsRequestedEvent = EventManager.RegisterRoutedEvent(
            "ShowDetailsRequested", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (ChannelStripView));


        /// <summary>
        /// Used by PerformSelection whenever the link mode is not Disabled, so it must be assigned
        /// before such a press arrives.
        /// </summary>
        ISelectionManager ISelectionStrip.SelectionManager { get; set; }
        LedSwitchAssignerControlViewModel ISelectionStrip.SelectSwitch => ViewModel.SwitchCombiner.SelectSwitch;
        bool ISelectionStrip.HasTouches => this.AreAnyTouchesOver;


        public event RoutedEventHandler ShowDetailsRequested {
            add { AddHandler(ShowDetailsRequestedEvent, value); }
            remove { RemoveHandler(ShowDetailsRequestedEvent, value); }
        }
        /// <summary>
        /// With no sender the args carry no source, and WPF then reports this strip as the source.
        /// </summary>
        private void RaiseShowDetailsRequested(object sender = null)
        {
            RaiseEvent(sender == null ? new RoutedEventArgs(ShowDetailsRequestedEvent) : new RoutedEventArgs(ShowDetailsRequestedEvent, sender));
        }


        private StripViewModel ViewModel;
        /// <summary>
        /// Stopwatch timestamp of the last panel press while the bar was visible; written only by
        /// HandlePanelPress.
        /// </summary>
        private long lastDownTime = 0;

        public ChannelStripView() {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Converts the system double-click interval from milliseconds into Stopwatch ticks, e.g. a
        /// Frequency of 10,000,000 and 500 ms gives 5,000,000 ticks.
        /// </summary>
        private static long DoubleClickTime => Stopwatch.Frequency * (long)User32.GetDoubleClickTime() / 1000;

        private bool WasDoubleClicked => Stopwatch.GetTimestamp() - lastDownTime < DoubleClickTime;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var viewModel = DataContext;
            // A null DataContext is ignored and leaves the previous view model and its
            // subscriptions in place.
            if (viewModel == null) return;

            ViewModel = viewModel as StripViewModel;
            PriroraAssert.Assert(ViewModel != null, "Invalid DataContext for Strip");

            // Read here on the strip's thread, then applied to the mask inside the panel's
            // dispatcher call.
            var background = this.Background as SolidColorBrush;

            selectionPanel.LocalDispatcher.Invoke(
                () =>
                {
                    selectionPanel.Mask.UnselectBarMaskOpacity = 0.2;
                    selectionPanel.Mask.SetBackgroundBrush(background);
                }
            );

            ViewModel.BarVisibilityTally.IsVisibleChanged += ChannelBarVisibilityOnBoolStateChanged;
            //Not bothering to unsubscribe because subview only created once for a viewmodel, and ref held to outer viewmodel

            ViewModel.Selected.BoolLedStateChanged += StripSelectionButtonLedStateChanged;
            //Not bothering to unsubscribe because subview only created once for a viewmodel, and ref held to outer viewmodel

            ViewModel.SwitchCombiner.StateOrColourChanged += SwitchCombinerOnStateOrColourChanged;
        }

        private void SwitchCombinerOnStateOrColourChanged(object sender, EventArgs eventArgs)
        {
            var newState = ViewModel.SwitchCombiner.State;

            // Frozen so the brush can be passed to the panel's dispatcher thread, which a plain
            // brush would not allow.
            var stripFillColour = 
                LedColourToFillBrushConverter.ConvertToSolidBrush(ViewModel.SwitchCombiner.Colour).GetAsFrozen() as SolidColorBrush;
            selectionPanel.LocalDispatcher.Invoke(
                () =>
                {
                    selectionPanel.Mask.SetMaskOutlineState(newState, stripFillColour);
                }
            );
        }       

        private void StripSelectionButtonLedStateChanged(object sender, EventArgs e) {
            UpdateBarMask();
        }

        private void ChannelBarVisibilityOnBoolStateChanged(object sender, EventArgs eventArgs)
        {
            UpdateBarMask();
        }

        void UpdateBarMask() {
            // A hidden bar overrides the selection state, so a selected but hidden strip shows
            // Hidden.
            ChannelBarMask.State barTarget = ViewModel.Selected.BoolLedState ? ChannelBarMask.State.ActiveSelected : ChannelBarMask.State.InactiveUnselected;

            
            if (!ViewModel.BarVisibilityTally.IsVisible) {
                barTarget = ChannelBarMask.State.Hidden;
            }
            
            selectionPanel.LocalDispatcher.Invoke(() => selectionPanel.Mask.SetBarMaskState(barTarget));
        }


        /// <summary>
        /// Acts only while the bar is visible. The double-click test runs before lastDownTime is
        /// updated, so it measures against the previous press; allowDetailsToggle is true only for
        /// the details panel.
        /// </summary>
        private void HandlePanelPress(object sender, InputEventArgs e, bool allowDetailsToggle) {
            if (ViewModel.BarVisibilityTally.IsVisible) {
                if (allowDetailsToggle && WasDoubleClicked) {

                    RaiseShowDetailsRequested(sender);
                }

                // Normally we would only do this on select, but a left click should select the strip as well
                // (even when pathlink locked)
                if (ViewModel.SwitchCombiner.LinkMode.Value != PathLinkMode.Disabled) {
                    PerformSelection();
                }
                else if (sender is InfoView) {
                    ViewModel.SelectPathEventsView();
                }

                lastDownTime = Stopwatch.GetTimestamp();
            }
        }

        /// <summary>
        /// Handles presses on the strip container, which select only when link mode is Disabled;
        /// linked modes select from the panel handlers instead.
        /// </summary>
        private void HandleStripMouseOrTouch(object sender, InputEventArgs e)
        {
            if (ViewModel.BarVisibilityTally.IsVisible)
            {
                if (ViewModel.SwitchCombiner.LinkMode.Value == PathLinkMode.Disabled)
                {
                    PerformSelection();
                }
            }
            else
            {
                // While the bar is hidden, the press is marked handled and goes no further along
                // its route.
                e.Handled = true;
            }
        }

        private void PerformSelection() {
            if (ViewModel.SwitchCombiner.LinkMode.Value == PathLinkMode.Disabled) {
                ViewModel.SwitchCombiner.PerformSelect();
            }
            else {
                ((ISelectionStrip)this).SelectionManager.PerformManagedSelection(this);
            }
        }

        private void StripContainer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            HandleStripMouseOrTouch(sender, e);
        }

        private void StripContainer_TouchDown(object sender, TouchEventArgs e) {
            if(!ProcessUtil.ShouldHandleTouchEvents){return;}
            HandleStripMouseOrTouch(sender, e);
        }

        private void StripContainer_OnGotFocus(object sender, RoutedEventArgs e) {
            if (ViewModel.SwitchCombiner.LinkMode.Value == PathLinkMode.Disabled) {
                PerformSelection();
            }
        }

        /// <summary>
        /// A mouse event promoted from stylus or touch has a non-null StylusDevice, so touches are
        /// handled once, by the TouchDown handlers.
        /// </summary>
        private bool IsEditing(MouseButtonEventArgs e)
        {
            return e.StylusDevice != null;
        }

        private void DetailsPanel_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // mouse up gets generated in response to a touch :(

            if (IsEditing(e)) return;

            HandlePanelPress(sender, e, true);
        }

        private void DetailsPanel_OnTouchDown(object sender, TouchEventArgs e)
        {
            HandlePanelPress(sender, e, true);
        }

        private void SelectPanel_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // mouse up gets generated in response to a touch :(

            if (IsEditing(e)) return;

            HandlePanelPress(sender, e, false);
        }

        private void SelectPanel_OnTouchDown(object sender, TouchEventArgs e)
        {
            HandlePanelPress(sender, e, false);
        }

        private void ContextButton_OnDoubleTap(object sender, RoutedEventArgs e) {
            // A double tap requests details only when path recall protection is off.
            if(ViewModel != null && !ViewModel.PathRecallProtectOn.BoolValue) {
                RaiseShowDetailsRequested(e.OriginalSource);
            }
        }
    }
}
