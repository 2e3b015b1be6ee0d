namespace PRIRORA.GUIFramework.Assigner.ThetaPan
{
    using System.Windows;

    /// <summary>
    ///     Interaction logic for ThetaPanGraphView.xaml.
    /// </summary>
    public partial class ThetaPanGraphView
    {
        public static readonly DependencyProperty IsMiniProperty =
            DependencyProperty.Register("IsMini", typeof(bool), typeof(ThetaPanGraphView), new PropertyMetadata(false));

        /// <summary>
        /// The ISMini property is set when the height is small so that the controls can adjust their visibility dynamically.
        /// Use this to handle layout.
        /// </summary>
        public bool IsMini
        {
            get => (bool)this.GetValue(IsMiniProperty);
            set => this.SetValue(IsMiniProperty, value);
        }

        /// <summary>
        /// Compact mode switches on strictly below a height of 100. A height of exactly 100 still
        /// uses the full layout.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.IsMini = this.ActualHeight < 100.0;
        }

        public ThetaPanGraphView()
        {
            this.InitializeComponent();
        }
    }
}
