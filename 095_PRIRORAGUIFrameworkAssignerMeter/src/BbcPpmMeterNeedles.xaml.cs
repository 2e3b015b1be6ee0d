namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for BbcPpmMeterNeedles.xaml
    /// </summary>
    public partial class BbcPpmMeterNeedles
    {
        /// <summary>
        /// Hosts a left and a right needle declared in the layout.
        /// </summary>
        public BbcPpmMeterNeedles()
        {
            InitializeComponent();
        }
    }
}
