/*
 * Code-behind for a network adapter settings control that exposes three dependency properties: an
 * engine type string, an IP address string and an LED tally view model. A parent view can bind
 * these properties into the XAML layout. Beyond registering and wrapping these properties, the
 * class holds no logic.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.Controls.Broadcast.NetworkAdapters
{

    /// <summary>
    /// Control for adjusting settings on the Network Adapter
    /// </summary>
    public partial class TempestEngineNetworkControlView : UserControl
    {
        public TempestEngineNetworkControlView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The property is registered with an empty-string default, so an unbound control reads ""
        /// rather than null.
        /// </summary>
        public static readonly DependencyProperty TempestEngineTypeProperty =
           DependencyProperty.Register("TempestEngineType", typeof(string), typeof(TempestEngineNetworkControlView), new PropertyMetadata(""));

        /// <summary>
        /// Type of tempest engine
        /// </summary>
        public string TempestEngineType
        {
            // The wrapper goes through GetValue and SetValue so that bindings, styles and defaults
            // apply. WPF bindings set the value without calling this setter, so any logic added
            // here would be skipped.
            get { return (string)GetValue(TempestEngineTypeProperty); }
            set { SetValue(TempestEngineTypeProperty, value); }
        }


        /// <summary>
        /// The default is null, so anything in the layout that reads this view model sees no source
        /// until one is assigned.
        /// </summary>
        public static readonly DependencyProperty TempestEngineLedViewModelProperty =
          DependencyProperty.Register("TempestEngineLedViewModel", typeof(LedAssignerControlViewModel), typeof(TempestEngineNetworkControlView), new PropertyMetadata((LedAssignerControlViewModel)null));

        /// <summary>
        /// View model for LED tally
        /// </summary>
        public LedAssignerControlViewModel TempestEngineLedViewModel
        {
            get { return (LedAssignerControlViewModel)GetValue(TempestEngineLedViewModelProperty); }
            set { SetValue(TempestEngineLedViewModelProperty, value); }
        }


        /// <summary>
        /// The address is stored as plain text with an empty default, and nothing here checks that
        /// it is a valid address.
        /// </summary>
        public static readonly DependencyProperty TempestEngineIpAddressProperty =
           DependencyProperty.Register("TempestEngineIpAddress", typeof(string), typeof(TempestEngineNetworkControlView), new PropertyMetadata(""));

        /// <summary>
        /// Ip address
        /// </summary>
        public string TempestEngineIpAddress
        {
            get { return (string)GetValue(TempestEngineIpAddressProperty); }
            set { SetValue(TempestEngineIpAddressProperty, value); }
        }
    }
}
