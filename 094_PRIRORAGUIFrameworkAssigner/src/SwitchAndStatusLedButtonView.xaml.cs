using System.Windows;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for SwitchAndStatusLedButtonView.xaml
    /// 
    /// This class contains a button with an attached status led
    /// </summary>
    public partial class SwitchAndStatusLedButtonView : ButtonView
    {
        /// <summary>
        /// The data context to use for the switch (without led status) part of this control - delegated to ButtonView
        /// </summary>
        public static readonly DependencyProperty ButtonDataContextProperty =
            DependencyProperty.Register("ButtonDataContext", typeof (LedSwitchAssignerControlViewModel), typeof (SwitchAndStatusLedButtonView), new PropertyMetadata(null));

        /// <summary>
        /// The data context to use for the status led - leave at null for no led status display 
        /// </summary>
        public static readonly DependencyProperty LedDataContextProperty =
            DependencyProperty.Register("LedDataContext", typeof(IHasBoolLedStateAndMainColour), typeof(SwitchAndStatusLedButtonView), new PropertyMetadata(null));

        public SwitchAndStatusLedButtonView()
        {
            // The button parts come from the XAML loaded here; until it runs, named children are
            // null.
            InitializeComponent();
        }
        
        /// <summary>
        /// The data context to use for the switch (without led status) part of this control - delegated to ButtonView
        /// </summary>
        public LedSwitchAssignerControlViewModel ButtonDataContext
        {
            // ButtonDataContext and LedDataContext are separate so the switch and the status light
            // can bind to different view models.
            get { return (LedSwitchAssignerControlViewModel) GetValue(ButtonDataContextProperty); }
            // Setting this does not change DataContext; only bindings to ButtonDataContext see the
            // value.
            set { SetValue(ButtonDataContextProperty, value); }
        }        
        
        /// <summary>
        /// The data context to use for the status led - leave at null for no led status display 
        /// </summary>
        public IHasBoolLedStateAndMainColour LedDataContext
        {
            get { return (IHasBoolLedStateAndMainColour)GetValue(LedDataContextProperty); }
            // A null value is the documented way to show no status light, so bindings must
            // tolerate null here.
            set { SetValue(LedDataContextProperty, value); }
        }

    }
}
