/*
 * Code-behind for the numeric keyboard, loading its XAML and turning an OK click into the base
 * class's input-accepted event.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// Interaction logic for NumericKeyboard.xaml
    /// 
    /// </summary>
    public partial class NumericKeyboard : KeyboardBase {

        public NumericKeyboard() {
            InitializeComponent();
        }

        #region Event Handlers
        private void OkButton_Click(object sender, RoutedEventArgs e) {
            RaiseInputAcceptedEvent();
        }
        #endregion //Event Handlers
    }
}
