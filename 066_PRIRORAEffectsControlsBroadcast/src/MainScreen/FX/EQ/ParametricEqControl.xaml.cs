/*
 * Builds a parametric EQ panel from XAML and uses FftSettingsBtn.Checked as the open state of the
 * FFT settings area.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.EQ
{
    public partial class ParametricEqControl : UserControl
    {
        public ParametricEqControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// A click flips Checked, so a second click closes the area.
        /// </summary>
        private void FftSettingsBtn_OnClick(object sender, RoutedEventArgs e)
        {
            FftSettingsBtn.Checked = !FftSettingsBtn.Checked;
        }


        /// <summary>
        /// Clears Checked only when neither mouse nor touch is over the popup or the button's
        /// border, so taps inside them leave it open.
        /// </summary>
        private void Mouse_Down_Handler(object sender, RoutedEventArgs e)
        {
            if (
              !FftSettingsPopup.IsMouseOver &&
              !FftSettingsBtnBorder.IsMouseOver &&
              !FftSettingsPopup.AreAnyTouchesOver &&
              !FftSettingsBtnBorder.AreAnyTouchesOver &&
              FftSettingsBtn.Checked)
            {
                FftSettingsBtn.Checked = false;
            }
        }
    }
}
