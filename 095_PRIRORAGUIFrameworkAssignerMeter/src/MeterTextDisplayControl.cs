using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class MeterTextDisplayControl : UserControl
    {
        #region Constructor

        /// <summary>
        /// Has no behaviour of its own; appearance comes from its template using the two brush
        /// properties.
        /// </summary>
        public MeterTextDisplayControl()
        {
        }
        #endregion Constructor

        #region Dependency Property

        /*
        Using a DependencyProperty as the backing store for MeterTextBackgroundBrush.  This enables animation, styling, binding, etc...
        */
        public static readonly DependencyProperty MeterTextBackgroundBrushProperty =
            DependencyProperty.Register("MeterTextBackgroundBrush", typeof(Brush), typeof(MeterTextDisplayControl), new PropertyMetadata(null));

        /*
        Using a DependencyProperty as the backing store for MeterTextBorderBrush.  This enables animation, styling, binding, etc...
        */
        public static readonly DependencyProperty MeterTextBorderBrushProperty =
            DependencyProperty.Register("MeterTextBorderBrush", typeof(Brush), typeof(MeterTextDisplayControl), new PropertyMetadata(null));
        #endregion Dependency Property

        #region Public Properties

        public Brush MeterTextBackgroundBrush
        {
            get { return (Brush)GetValue(MeterTextBackgroundBrushProperty); }
            set { SetValue(MeterTextBackgroundBrushProperty, value); }
        }

        public Brush MeterTextBorderBrush
        {
            get { return (Brush)GetValue(MeterTextBorderBrushProperty); }
            set { SetValue(MeterTextBorderBrushProperty, value); }
        }
        #endregion Public Properties
    }
}
