using System;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.NetworkTypes;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    #region SoftkeyMenuItemArgs Class
    /// <summary>
    /// Represents a some class.
    /// </summary>
    /// <seealso>
    ///     <cref>System.Windows.RoutedEventArgs, System.Windows.RoutedEvent)</cref>
    /// </seealso>
    public class SoftkeyMenuItemArgs : RoutedEventArgs
    {
        #region Private Variable
        /// <summary>
        /// soft key group id
        /// </summary>
        private readonly SoftKeyGroupId group;

        /// <summary>
        /// soft key group id index
        /// </summary>
        private readonly int index;
        #endregion Private Variable

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the SoftkeyMenuItemArgs class.
        /// </summary>
        /// <param name="routedEvent">The routed event associated with this System.Windows.RoutedEventArgs.</param>
        /// <param name="group">SoftKeyGroupId</param>
        /// <param name="index">int</param>
        public SoftkeyMenuItemArgs(RoutedEvent routedEvent, SoftKeyGroupId group, int index) : base(routedEvent)
        {
            // Both values are fixed at construction so handlers further along the route all read
            // the same group and index.
            this.group = group;
            this.index = index;
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Gets Soft key group id 
        /// </summary>
        public SoftKeyGroupId Group
        {
            // Identifies which soft key group raised the menu item event.
            get { return group; }
        }

        /// <summary>
        /// Gets group index 
        /// </summary>
        public int Index
        {
            // Position within the group; the class does no range check, so handlers must not
            // assume it is in bounds.
            get { return index; }
        }
        #endregion Properties
    }
    #endregion SoftkeyMenuItemArgs Class

    /// <summary>
    /// Interaction logic for SoftKeyAssignmentsGroupBoxView.xaml
    /// </summary>
    public partial class SoftKeyAssignmentsGroupBoxView : GroupBox
    {
        #region Constructor
        /// <summary>
        ///  Initializes a new instance of SoftKeyAssignmentsGroupBoxView class
        /// </summary>
        public SoftKeyAssignmentsGroupBoxView()
        {
            // Assignments are driven by the XAML bindings; this code-behind adds no behaviour.
            InitializeComponent();
        }
        #endregion Constructor
    }
}
