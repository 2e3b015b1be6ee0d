using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for AutoMixMeter.xaml
    /// </summary>
    public partial class AutoMixMeter
    {
        /// <summary>
        /// The layout declares no child elements, so this control only provides its own root.
        /// </summary>
        public AutoMixMeter()
        {
            InitializeComponent();
        }
    }
}
