/*
 * Declares three bindable settings for a bus-assignment list control: a display limit, a bus name
 * and a mix-minus flag. Each CLR property only forwards to GetValue or SetValue, so values from
 * bindings, styles or XAML attributes land in the same storage the wrappers read.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
    /// <summary>
    /// Interaction logic for ScrollableBusAssignments.xaml
    /// </summary>
    public partial class ScrollableBusAssignments
    {
        /// <summary>
        /// Defaults to 0, and no validation callback is registered, so any int, including a
        /// negative one, is stored as given.
        /// </summary>
        public static readonly DependencyProperty MaxDisplayableAssignmentsProperty = DependencyProperty.Register("MaxDisplayableAssignments", typeof(int), typeof(ScrollableBusAssignments), new PropertyMetadata(0));
        /// <summary>
        /// Defaults to null until a binding or setter supplies a name.
        /// </summary>
        public static readonly DependencyProperty BusNameProperty = DependencyProperty.Register("BusName", typeof (string), typeof (ScrollableBusAssignments), new PropertyMetadata(null));
        public static readonly DependencyProperty IsMixMinusProperty = DependencyProperty.Register("IsMixMinus", typeof (bool), typeof (ScrollableBusAssignments), new PropertyMetadata(false));

        public ScrollableBusAssignments()
        {
            this.InitializeComponent();
        }
        public int MaxDisplayableAssignments
        {
            get { return (int)this.GetValue(MaxDisplayableAssignmentsProperty); }
            set { this.SetValue(MaxDisplayableAssignmentsProperty, value); }
        }
        public string BusName
        {
            get { return (string)this.GetValue(BusNameProperty); }
            set { this.SetValue(BusNameProperty, value); }
        }
        public bool IsMixMinus
        {
            get { return (bool)this.GetValue(IsMixMinusProperty); }
            set { this.SetValue(IsMixMinusProperty, value); }
        }
    }
}
