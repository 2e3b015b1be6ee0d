/*
 * Keeps one shared history window, created by Init and reached through Instance, which ToggleState
 * flips between hidden and shown; the first show makes the main window its owner.
 */
using System.Windows.Controls;
using System.Windows.Threading;
using PRIRORA.WpfCustomControls;
using PRIRORA.StatusStrip.Utils;
using System.Windows;
using PRIRORA.Utils;
using PRIRORA.TempestUtils;

namespace PRIRORA.StatusStrip.Controls {
    public partial class StatusMessageHistoryWindow:HeaderWindow {

        public StatusMessageHistoryWindow() {
            // The window does not take focus when shown.
            ShowActivated = false;
            InitializeComponent();
        }

        public static StatusMessageHistoryWindow Instance { get; private set; }

        public static void Init() {
            Instance = new StatusMessageHistoryWindow();
        }

        public void ToggleState() {
            if (Visibility == Visibility.Visible) {
                Visibility = Visibility.Hidden;
                return;
            }
            // A null Owner means the window was never shown, so Show runs only once; later toggles
            // just change Visibility.
            if (Owner == null) {
                Owner = Application.Current.MainWindow;
                Show();
            }
            else {
               Visibility = Visibility.Visible;
            }
            Topmost = false;
        }

        protected override void OnParentAppSelectedForView(bool selectionState) {
            // The selectionState argument is ignored here.
            if ((IsVisible) && (ProcessUtil.IsOnAConsole)) {
                Visibility = Visibility.Hidden;
            }
        }
    }

}
