namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for LedSwitchCheckBoxView.xaml
    /// </summary>
    public partial class LedSwitchCheckBoxView
    {
        /// <summary>
        /// Dependency property for setting the image stretch style.
        /// </summary>
        public static readonly DependencyProperty SetViewboxStretchProperty =
            DependencyProperty.Register("SetViewboxStretch", typeof(Stretch), typeof(LedSwitchCheckBoxView));

        public LedSwitchCheckBoxView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Sets the stretch style for the button's image.
        /// </summary>
        public Stretch SetViewboxStretch
        {
            get { return (Stretch)this.GetValue(SetViewboxStretchProperty); }
            set { this.SetValue(SetViewboxStretchProperty, value); }
        }
    }
}
