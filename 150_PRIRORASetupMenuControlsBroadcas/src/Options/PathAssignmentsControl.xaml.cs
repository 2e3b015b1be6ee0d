/*
 * WPF user control that loads its XAML layout and exposes one float dependency property,
 * NumberOfVisibleSlots, which defaults to zero.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    public partial class PathAssignmentsControl : UserControl
    {
        /// <summary>
        /// The default must be written as 0.0f, because WPF rejects a default whose type differs
        /// from the registered float type.
        /// </summary>
        public static readonly DependencyProperty NumberOfVisibleSlotsProperty = DependencyProperty.Register("NumberOfVisibleSlots", typeof(float), typeof(PathAssignmentsControl), new PropertyMetadata(0.0f));
        public float NumberOfVisibleSlots
        {
            get { return (float)GetValue(NumberOfVisibleSlotsProperty); }
            set { SetValue(NumberOfVisibleSlotsProperty, value); }
        }
        public PathAssignmentsControl()
        {
            InitializeComponent();
        }
    }
}
