/*
 * Code-behind for the AES input parameters view. Its only logic is a ChannelSwitchesEnabled
 * dependency property for XAML bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine.StageBox
{
    /// <summary>
    /// StageBoxFocusAesInputParametersView.xaml 的交互逻辑
    /// </summary>
    public partial class StageBoxFocusAesInputParametersView
    {
        #region Properties

        /// <summary>
        /// Registers ChannelSwitchesEnabled with a default of false, so the view starts in that
        /// state until a binding or caller sets it.
        /// </summary>
        public static readonly DependencyProperty ChannelSwitchesEnabledProperty =
            DependencyProperty.Register("ChannelSwitchesEnabled", typeof(Boolean), typeof(StageBoxFocusAesInputParametersView),
                new PropertyMetadata(false));

        public Boolean ChannelSwitchesEnabled
        {
            get { return (Boolean) GetValue(ChannelSwitchesEnabledProperty) ; }
            set { SetValue(ChannelSwitchesEnabledProperty, value); }
        }

        #endregion

        public StageBoxFocusAesInputParametersView()
        {
            InitializeComponent();
        }
    }
}
