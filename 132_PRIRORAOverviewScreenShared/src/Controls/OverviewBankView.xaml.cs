/*
 * Provides a WPF user control that serves as an ISelectionBank, handing out its strips by
 * collecting the OverviewStripView children of TheListBox with GetChildrenOfType. It also carries
 * a bool ZoomMode dependency property that defaults to false.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.ViewModel.Channel;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.OverviewScreen.Shared.Controls
{
    /// <summary>
    /// Interaction logic for OverviewBankView.xaml
    /// </summary>
    public partial class OverviewBankView : UserControl, ISelectionBank
    {
        public OverviewBankView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered under the name "ZoomMode", which must match the CLR wrapper below for XAML
        /// bindings to resolve.
        /// </summary>
        public static readonly DependencyProperty ZoomModeProperty = 
            DependencyProperty.Register("ZoomMode", 
                                        typeof (bool), 
                                        typeof (OverviewBankView),
                                        new PropertyMetadata(false));

        /// <summary>
        /// Explicit interface member, so it is reachable only through ISelectionBank; the children
        /// are looked up again on every get.
        /// </summary>
        IEnumerable<ISelectionStrip> ISelectionBank.Strips
        {
            get { return TheListBox.GetChildrenOfType<OverviewStripView>(); }
        }


        /// <summary>
        /// Bindings and styles bypass this wrapper and call GetValue/SetValue directly, so logic
        /// added here would not run for them.
        /// </summary>
        public bool ZoomMode
        {
            get { return (bool)GetValue(ZoomModeProperty); }
            set { SetValue(ZoomModeProperty, value); }
        }
    }
}
