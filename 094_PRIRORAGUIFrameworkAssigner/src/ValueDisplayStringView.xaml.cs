using System.Windows;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for ValueDisplayStringView.xaml
    /// </summary>
    public partial class ValueDisplayStringView
    {
        /// <summary>
        /// Sets the background brush that is used when the text box is disabled and invisible
        /// </summary> 
        public static readonly DependencyProperty InvisibleBorderDisabledBackgroundBrushProperty =
            DependencyProperty.Register("InvisibleBorderDisabledBackgroundBrush", typeof(Brush), typeof(ValueDisplayStringView), new PropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// Sets the background brush that is used when the text box is disabled and invisible
        /// </summary> 
        public Brush InvisibleBorderDisabledBackgroundBrush
        {
            // Default is Transparent, used with InvisibleBorderWhenDisabled in the XAML.
            get { return (Brush) GetValue(InvisibleBorderDisabledBackgroundBrushProperty); }
            set { SetValue(InvisibleBorderDisabledBackgroundBrushProperty, value); }
        }
        
        public ValueDisplayStringView()
        {
            // Loads the XAML that creates the inner text box; the base class's SetText does
            // nothing while m_textBox is null.
            InitializeComponent();
        }
    }
}
