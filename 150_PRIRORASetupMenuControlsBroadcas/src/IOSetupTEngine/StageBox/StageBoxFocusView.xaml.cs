/*
 * Mirrors two boolean states of a device view model into read-only dependency properties that the
 * view can bind to. Each DataContext change detaches from the previous device and reads the
 * channel-switch and GPIO-fitted LED states, when the device exposes them. It then subscribes to
 * their change events so the properties keep following the device. It also moves the selection to
 * the _TabItemCPSs tab whenever the selected tab becomes hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine.StageBox
{
    public partial class StageBoxFocusView
    {
        private DanteDeviceViewModel _danteDevice;

        /// <summary>
        /// Registered read-only, so only this class can set the value through the key, while
        /// bindings read it through the key's DependencyProperty.
        /// </summary>
        public static readonly DependencyPropertyKey ChannelSwitchesEnabledPropertyKey = DependencyProperty.RegisterReadOnly(
            "ChannelSwitchesEnabled", typeof (bool), typeof (StageBoxFocusView), new PropertyMetadata(default(bool)));
        public static readonly DependencyPropertyKey GpioAvailablePropertyKey = DependencyProperty.RegisterReadOnly(
            "GpioAvailable", typeof (bool), typeof (StageBoxFocusView), new PropertyMetadata(default(bool)));

        public bool ChannelSwitchesEnabled
        {
            get { return (bool)GetValue(ChannelSwitchesEnabledPropertyKey.DependencyProperty); }
            private set { SetValue(ChannelSwitchesEnabledPropertyKey, value); }
        }
        
        public bool GpioAvailable
        {
            get { return (bool)GetValue(GpioAvailablePropertyKey.DependencyProperty); }
            private set { SetValue(GpioAvailablePropertyKey, value); }
        }

        public StageBoxFocusView()
        {
            InitializeComponent();
            _TabItemCPSs.IsSelected = true;
        }

        private void AttachToDevice()
        {
            // Unsubscribing from the previous device first keeps its events from updating this
            // view after the DataContext has moved on.
            if (_danteDevice != null)
            {
                DetachFromDevice();
            }

            // A DataContext of any other type leaves the field null, so both properties end up
            // false and no events are subscribed.
            _danteDevice = DataContext as DanteDeviceViewModel;

            var channelSwitches = (_danteDevice as IHasChannelSwitches)?.ChannelSwitchesEnabled;
            var gpio = (_danteDevice as IHasGpio)?.Gpio;

            // Comparing with true turns a null result, such as a device without channel switches,
            // into false.
            ChannelSwitchesEnabled = channelSwitches?.BoolLedState == true;

            if (channelSwitches != null)
            {
                channelSwitches.BoolStateChanged += ChannelSwitches_OnStateChanged;
            }

            GpioAvailable = gpio?.Fitted.BoolLedState == true;

            if (gpio != null)
            {
                gpio.Fitted.BoolLedStateChanged += Gpio_OnFittedStateChanged;
            }
        }

        private void DetachFromDevice()
        {
            var channelSwitches = (_danteDevice as IHasChannelSwitches)?.ChannelSwitchesEnabled;
            var gpio = (_danteDevice as IHasGpio)?.Gpio;

            ChannelSwitchesEnabled = false;

            if (channelSwitches != null)
            {
                channelSwitches.BoolStateChanged -= ChannelSwitches_OnStateChanged;
            }

            GpioAvailable = false;

            if (gpio != null)
            {
                gpio.Fitted.BoolLedStateChanged -= Gpio_OnFittedStateChanged;
            }

            _danteDevice = null;
        }

        private void ChannelSwitches_OnStateChanged(object sender, EventArgs eventArgs)
        {
            // Reads the state from the sender rather than the stored device, so a sender of
            // another type yields false.
            ChannelSwitchesEnabled = (sender as LedAssignerControlViewModel)?.BoolLedState == true;
        }

        private void Gpio_OnFittedStateChanged(object sender, EventArgs eventArgs)
        {
            GpioAvailable = (sender as LedAssignerControlViewModel)?.BoolLedState == true;
        }

        private void StageBoxFocusView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            AttachToDevice();
        }

        private void TabItem_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var tab = sender as TabItem;
            // Only a tab that is both selected and now hidden triggers the fallback, so hiding an
            // unselected tab changes nothing.
            if (tab?.IsSelected == true && tab.IsVisible == false)
            {
                _TabItemCPSs.IsSelected = true;
            }
        }
    }
}
