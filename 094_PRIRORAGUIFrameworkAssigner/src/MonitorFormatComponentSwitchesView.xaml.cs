/*
 * Declares three layout settings as dependency properties on a user control whose markup is loaded
 * by InitializeComponent: cell height (default 25), cell width (default 50) and switch margin
 * (default 2 on every side). The CLR properties only wrap GetValue and SetValue. Values set by
 * bindings, styles or code are therefore all read back through the same getters.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
	public partial class MonitorFormatComponentSwitchesView : UserControl
	{
        /// <summary>
        /// new GridLength(double) makes an absolute pixel length, so the default row is a fixed 25
        /// units tall, not a star or auto size.
        /// </summary>
        public static readonly DependencyProperty CellHeightProperty = DependencyProperty.Register("CellHeight", typeof(GridLength), typeof(MonitorFormatComponentSwitchesView), new FrameworkPropertyMetadata(new GridLength(25d)));
        public static readonly DependencyProperty CellWidthProperty = DependencyProperty.Register("CellWidth", typeof(GridLength), typeof(MonitorFormatComponentSwitchesView), new FrameworkPropertyMetadata(new GridLength(50.0)));
        /// <summary>
        /// Thickness(2.0) applies 2 to the left, top, right and bottom edges alike.
        /// </summary>
        public static readonly DependencyProperty SwitchMarginProperty = DependencyProperty.Register("SwitchMargin", typeof(System.Windows.Thickness), typeof(MonitorFormatComponentSwitchesView), new FrameworkPropertyMetadata(new System.Windows.Thickness(2.0)));
        public GridLength CellHeight
        {
            get
            {
                return (GridLength)GetValue(CellHeightProperty);
            }
            set
            {
                SetValue(CellHeightProperty, value);
            }
        }
        public GridLength CellWidth
        {
            get
            {
                return (GridLength)GetValue(CellWidthProperty);
            }
            set
            {
                SetValue(CellWidthProperty, value);
            }
        }
        public System.Windows.Thickness SwitchMargin
        {
            get
            {
                return (System.Windows.Thickness)GetValue(SwitchMarginProperty);
            }
            set
            {
                SetValue(SwitchMarginProperty, value);
            }
        }

        public MonitorFormatComponentSwitchesView()
		{
			InitializeComponent();
		}
	}
}
