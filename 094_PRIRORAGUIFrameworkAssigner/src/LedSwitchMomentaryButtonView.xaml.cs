namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for LedSwitchMomentaryButtonView.xaml
    /// </summary>
    public partial class LedSwitchMomentaryButtonView
    {
        /// <summary>
        /// View only; behaviour comes from its XAML and bindings.
        /// </summary>
        public LedSwitchMomentaryButtonView()
            : base()
        {
            InitializeComponent();
        }
    }
}
