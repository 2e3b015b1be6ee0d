/*
 * A UsageLevelBarView subclass whose code only loads its XAML markup and adds no members.
 */
using System.Windows;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for PercentageUsageLevelBarView.xaml
    /// </summary>
    public partial class PercentageUsageLevelBarView : UsageLevelBarView
    {
        public PercentageUsageLevelBarView()
        {
            InitializeComponent();
        }
    }
}
