using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    /// <summary>
    /// Interaction logic for RemoteConnectionsGroupBoxView.xaml
    /// </summary>
    public partial class RemoteConnectionsGroupBoxView : GroupBox
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of RemoteConnectionsGroupBoxView class
        /// </summary>
        public RemoteConnectionsGroupBoxView()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region EventHandler
        /// <summary>
        /// Event handler for target ip text changed
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">TextChangedEventArgs</param>
        private void TargetIpAssignerControl_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Only a ConnectivityViewModel context is acted on; any other or null DataContext
            // makes typing in the box a no-op.
            var viewModel = DataContext as ConnectivityViewModel;
            if (viewModel != null)
            {
                // The cast assumes the event was raised by a PriroraTextBox and throws
                // InvalidCastException if another source routes a TextChanged here.
                var src = (PriroraTextBox)e.Source;
                var currentTargetIp = src.Text;
                // Validity is refreshed on every keystroke, so the flag tracks the text even when
                // nothing is sent.
                viewModel.IsTargetIpAssignerControlValid =
                    viewModel.CheckIpAddrFormat(currentTargetIp);

                // Skipping text that already matches the displayed value stops an echo from the
                // control being sent straight back.
                if (currentTargetIp != viewModel.TargetIpAssignerControl.StringDisplay)
                {
                    // Partial or malformed addresses typed mid-edit are never sent; only text that
                    // passes the format check goes out.
                    if (viewModel.IsTargetIpAssignerControlValid)
                    {
                        viewModel.TargetIpAssignerControl.Send(currentTargetIp);
                    }
                }
            }
        }
        #endregion EventHandler
    }
}
