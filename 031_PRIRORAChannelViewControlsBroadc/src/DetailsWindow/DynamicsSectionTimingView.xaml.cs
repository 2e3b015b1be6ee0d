using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;
using PRIRORA.ViewModel.Channel;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    /// <summary>
    /// Interaction logic for DynamicsSectionTimingView.xaml
    /// </summary>
    public partial class DynamicsSectionTimingView : UserControl
    {

        public DynamicsSectionTimingView()
        {
            // InitializeComponent loads the XAML layout, so named elements and bindings do not
            // exist until it has run.
            InitializeComponent();
        }

        /// <summary>
        /// Dependancy property for a Title
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(DynamicsSectionTimingView),
                                        new FrameworkPropertyMetadata("TIME"));

        /// <summary>
        /// The Title to be shown in the GUI
        /// </summary>
        public string Title
        {
            // Returns the default "TIME" unless a value has been set locally, styled or bound.
            get { return (string)GetValue(TitleProperty); }
            // The title goes through the dependency property system, so XAML bindings and styles
            // can drive it and take precedence as WPF's value rules decide.
            set { SetValue(TitleProperty, value); }
        }
    }
}
