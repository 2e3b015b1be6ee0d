/*
 * A content control whose code loads its XAML and adds one dependency property, BarStyle, holding
 * a Style. The StyleTypedProperty attribute declares that this style targets PriroraProgressBar,
 * which design tools use when offering styles.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner
{
    [StyleTypedProperty(Property = "BarStyle", StyleTargetType = typeof(WpfCustomControls.PriroraProgressBar))]
    public partial class RealValueBarView : ContentControl
    {
        public RealValueBarView()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty BarStyleProperty = DependencyProperty.Register(
            nameof(BarStyle), typeof(Style), typeof(RealValueBarView), new PropertyMetadata(default(Style)));

        public Style BarStyle
        {
            get => (Style) GetValue(BarStyleProperty);
            set => SetValue(BarStyleProperty, value);
        }
    }
}
