using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX
{
    public partial class FxBannerInteropView : UserControl
    {
        /// <summary>
        /// Only loads the XAML. The one setting is AlignTextToTop.
        /// </summary>
        public FxBannerInteropView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to false, so labels sit against the bottom unless a view sets this to true.
        /// </summary>
        public static readonly DependencyProperty AlignTextToTopProperty = DependencyProperty.Register(
            "AlignTextToTop", typeof(bool), typeof(FxBannerInteropView), new PropertyMetadata(false));

        /// <summary>
        /// When true will align the labels against the top of the control, when false it will
        /// align them against the bottom.
        /// </summary>
        public bool AlignTextToTop
        {
            get { return (bool)GetValue(AlignTextToTopProperty); }
            set { SetValue(AlignTextToTopProperty, value); }
        }
    }

}
