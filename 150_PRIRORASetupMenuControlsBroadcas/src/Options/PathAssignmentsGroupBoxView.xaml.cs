/*
 * Code-behind for a GroupBox that loads its XAML markup and exposes one float dependency property,
 * NumberOfVisibleSlots, which XAML or a parent can set or bind.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    /// <summary>
    /// Interaction logic for PathAssignmentsGroupBoxView.xaml
    /// </summary>
    public partial class PathAssignmentsGroupBoxView : GroupBox
    {
        /// <summary>
        /// The property is registered with a default of 0f and no change callback, so setting it
        /// runs no code here and only affects bindings that read it.
        /// </summary>
        public static readonly DependencyProperty NumberOfVisibleSlotsProperty =
            DependencyProperty.Register("NumberOfVisibleSlots", typeof(float), typeof(PathAssignmentsGroupBoxView), new PropertyMetadata(0f));

        public float NumberOfVisibleSlots
        {
            // The cast to float holds because the property is registered with type float.
            get => (float)GetValue(NumberOfVisibleSlotsProperty);
            set => SetValue(NumberOfVisibleSlotsProperty, value);
        }

        public PathAssignmentsGroupBoxView()
        {
            InitializeComponent();
        }
    }
}
