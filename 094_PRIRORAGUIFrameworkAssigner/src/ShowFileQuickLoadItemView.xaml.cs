/*
 * Declares a quick-load item view with two boolean dependency properties, IsAssignModeActive and
 * IsAssignButtonEnabled. Both default to false and have no change callbacks, so the code-behind
 * only stores their values for bindings to use.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ShowFileQuickLoadItemView.xaml
    /// </summary>
    public partial class ShowFileQuickLoadItemView : UserControl
    {
        /// <summary>
        /// Because it is registered without a callback, a change to this value does nothing in this
        /// class, and any reaction has to come from bindings or triggers on the property.
        /// </summary>
        public static readonly DependencyProperty IsAssignModeActiveProperty =
            DependencyProperty.Register(
                "IsAssignModeActive",
                typeof(bool),
                typeof(ShowFileQuickLoadItemView),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsAssignButtonEnabledProperty =
            DependencyProperty.Register(
                "IsAssignButtonEnabled",
                typeof(bool),
                typeof(ShowFileQuickLoadItemView),
                new PropertyMetadata(false));

        public ShowFileQuickLoadItemView()
        {
            this.InitializeComponent();
        }

        public bool IsAssignModeActive
        {
            get
            {
                return (bool)this.GetValue(IsAssignModeActiveProperty);
            }

            set
            {
                this.SetValue(IsAssignModeActiveProperty, value);
            }
        }

        public bool IsAssignButtonEnabled
        {
            get
            {
                return (bool)this.GetValue(IsAssignButtonEnabledProperty);
            }

            set
            {
                this.SetValue(IsAssignButtonEnabledProperty, value);
            }
        }
    }
}
