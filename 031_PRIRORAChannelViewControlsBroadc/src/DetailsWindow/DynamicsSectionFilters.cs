/*
 * Two WPF user controls whose constructors each just call InitializeComponent, which builds the
 * control from its XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    public partial class DynamicsSectionFiltersView : UserControl
    {
        public DynamicsSectionFiltersView()
        {
            // This must run before any element named in the markup is read, or those fields are
            // still null.
            InitializeComponent();
        }
    }

    public partial class DynamicsSectionTransferFunctionView : UserControl
    {
        public DynamicsSectionTransferFunctionView()
        {
            InitializeComponent();
        }
    }
}
