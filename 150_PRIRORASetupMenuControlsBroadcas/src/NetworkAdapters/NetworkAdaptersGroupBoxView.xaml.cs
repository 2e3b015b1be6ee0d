using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIRORA.SetupMenu.Controls.Broadcast.NetworkAdapters
{
    /// <summary>
    /// Interaction logic for NetworkAdaptersGroupBoxView.xaml
    /// </summary>
    public partial class NetworkAdaptersGroupBoxView : GroupBox
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of NetworkAdaptersGroupBoxView class
        /// </summary>
        public NetworkAdaptersGroupBoxView()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region EventHandler
        /// <summary>
        /// Apply Button Touch Down Event
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">TouchEventArgs</param>
        private void ApplyButton_OnTouchDown(object sender, TouchEventArgs e)
        {
            // Marking the touch handled stops the touch-down from bubbling to parent elements.
            e.Handled = true;
        }

        /// <summary>
        /// Apply Button Touch Up Event
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">TouchEventArgs</param>
        private void ApplyButton_OnTouchUp(object sender, TouchEventArgs e)
        {
            // Matches the touch-down handling so neither half of the touch gesture reaches parent
            // elements.
            e.Handled = true;
        }
        #endregion EventHandler
    }
}
