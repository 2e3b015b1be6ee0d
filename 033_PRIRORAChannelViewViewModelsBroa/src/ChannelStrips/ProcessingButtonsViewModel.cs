/*
 * Groups twelve LED switches for one strip's lower processing area: six "Selected" switches and
 * six "ViewSelected" switches. Each switch child's BoolLedStateChanged is forwarded through a
 * single AnyButtonSelectionChange event, so a listener subscribes once for all of them.
 * LoadInScope registers the two groups under two different absolute name prefixes in a cloned
 * scope, with the strip index mapped from screen to surface by the channelView passed in.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UIConfig;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    public class ProcessingButtonsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Screen-side view index, used only to convert the scope's Regular value in LoadInScope.
        /// </summary>
        private readonly int channelView;

        public ProcessingButtonsViewModel(int channelView)
        {
            this.channelView = channelView;

            AddChildren(
                EQSelected = new LedSwitchAssignerControlViewModel(),
                PanSelected = new LedSwitchAssignerControlViewModel(),
                Dynamics1Selected = new LedSwitchAssignerControlViewModel(),
                Dynamics2Selected = new LedSwitchAssignerControlViewModel(),
                InsertSelected = new LedSwitchAssignerControlViewModel(),
                DelaySelected = new LedSwitchAssignerControlViewModel(),
                EQViewSelected = new LedSwitchAssignerControlViewModel(),
                PanViewSelected = new LedSwitchAssignerControlViewModel(),
                Dynamics1ViewSelected = new LedSwitchAssignerControlViewModel(),
                Dynamics2ViewSelected = new LedSwitchAssignerControlViewModel(),
                InsertViewSelected = new LedSwitchAssignerControlViewModel(),
                DelayViewSelected = new LedSwitchAssignerControlViewModel()
            );
        }

        /// <summary>
        /// Raised with the original switch as sender, so listeners can tell which button changed.
        /// </summary>
        public event EventHandler AnyButtonSelectionChange;

        public LedSwitchAssignerControlViewModel EQSelected { get; private set; }
        public LedSwitchAssignerControlViewModel PanSelected { get; private set; }
        public LedSwitchAssignerControlViewModel Dynamics1Selected { get; private set; }
        public LedSwitchAssignerControlViewModel Dynamics2Selected { get; private set; }
        public LedSwitchAssignerControlViewModel InsertSelected { get; private set; }
        public LedSwitchAssignerControlViewModel DelaySelected { get; private set; }
        /// <summary>
        /// These six are get-only and can therefore only be assigned in the constructor's
        /// AddChildren call.
        /// </summary>
        public LedSwitchAssignerControlViewModel EQViewSelected { get; }
        public LedSwitchAssignerControlViewModel PanViewSelected { get; }
        public LedSwitchAssignerControlViewModel Dynamics1ViewSelected { get; }
        public LedSwitchAssignerControlViewModel Dynamics2ViewSelected { get; }
        public LedSwitchAssignerControlViewModel InsertViewSelected { get; }
        public LedSwitchAssignerControlViewModel DelayViewSelected { get; }

        /// <summary>
        /// Every child the container reports as added that is an LED switch gets hooked. In this
        /// class that covers all twelve. Other child types are ignored.
        /// </summary>
        protected override void AddedChild(UIFramework.ViewModel child)
        {
            if (child is LedSwitchAssignerControlViewModel ledSwitch)
                ledSwitch.BoolLedStateChanged += BroadcastAnyButtonSelectionChange;
        }

        private void BroadcastAnyButtonSelectionChange(object sender, EventArgs e)
        {
            AnyButtonSelectionChange?.Invoke(sender, e);
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The changes to Regular and NamePrefix below are made on the clone object, not on the
            // instance the caller passed in.
            var localScope = (AssignerScope) assignerScope.Clone();

            // Regular is replaced with the surface-strip value derived from the incoming Regular
            // and channelView before either group is built.
            localScope.Regular = UISizes.ScreenStripToSurfaceStrip(localScope.Regular, channelView);
            // NamePrefix is assigned rather than extended, so the names are absolute: for example,
            // EQSelected becomes "GlobalStripControls.LowerPanel.EQ.Selected".
            localScope.NamePrefix = "GlobalStripControls.LowerPanel.";

            // Assign regular mode navigation buttons
            localScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {EQSelected, "EQ.Selected"},
                {PanSelected, "Pan.Selected"},
                {Dynamics1Selected, "Dyn1.Selected"},
                {Dynamics2Selected, "Dyn2.Selected"},
                {InsertSelected, "Insert.Selected"},
                {DelaySelected, "Delay.Selected"},
            });

            // The prefix must be changed after the first batch and before the second. Otherwise
            // the view switches would be built under the lower-panel names.
            localScope.NamePrefix = "GlobalStripControls.LowerContextDisplay.";
            
            // Assign context mode navigation buttons
            localScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {EQViewSelected, "EQViewSelected"},
                {PanViewSelected, "PanViewSelected"},
                {Dynamics1ViewSelected, "Dyn1ViewSelected"},
                {Dynamics2ViewSelected, "Dyn2ViewSelected"},
                {InsertViewSelected, "InsertViewSelected"},
                {DelayViewSelected, "DelayViewSelected"},
            });
        }
    }
}
