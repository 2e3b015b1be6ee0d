/*
 * Adds a ShowArrows flag, defaulting to true, to the PanDisplay base as a dependency property so
 * that markup can bind or style it. InitializeComponent loads the view's markup.
 */
using System.Windows;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class PannerGraphView : PanDisplay
    {
        public static readonly DependencyProperty ShowArrowsProperty = DependencyProperty.Register("ShowArrows", typeof(bool), typeof(PannerGraphView), new PropertyMetadata(true));

        public bool ShowArrows
        {
            get
            {
                return (bool)GetValue(ShowArrowsProperty);
            }
            set
            {
                SetValue(ShowArrowsProperty, value);
            }
        }

        public PannerGraphView()
        {
            InitializeComponent();
        }
    }
}
