/*
 * Another UsageLevelBarView subclass; its code only loads the XAML markup and defines no members.
 */
using System.Windows;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for ProportionUsageLevelBarView.xaml
    /// </summary>
    public partial class ProportionUsageLevelBarView : UsageLevelBarView
    {
        public ProportionUsageLevelBarView()
        {
            InitializeComponent();
        }
    }
}
