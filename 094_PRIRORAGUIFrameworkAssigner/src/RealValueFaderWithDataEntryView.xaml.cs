/*
 * Adds a DataEntryDataContext dependency property to the fader view that holds a
 * ValueDisplayStringViewModel separate from the control's own DataContext.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows.Controls;
    using UIFramework.Assigner;

    /// <summary>
    /// The fader plus a text entry textbox for the incoming RealValue.
    /// </summary>
    public partial class RealValueFaderWithDataEntryView
    {
        /// <summary>
        /// The default is null and there is no change callback, so setting this property only
        /// stores the value for bindings to read.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DataEntryDataContextProperty =
            System.Windows.DependencyProperty.Register(
                "DataEntryDataContext",
                typeof(ValueDisplayStringViewModel),
                typeof(RealValueFaderWithDataEntryView),
                new System.Windows.FrameworkPropertyMetadata(null));

        public RealValueFaderWithDataEntryView()
        {
            InitializeComponent();
        }

        public ValueDisplayStringViewModel DataEntryDataContext
        {
            get { return (ValueDisplayStringViewModel)this.GetValue(DataEntryDataContextProperty); }
            set { this.SetValue(DataEntryDataContextProperty, value); }
        }
    }
}
