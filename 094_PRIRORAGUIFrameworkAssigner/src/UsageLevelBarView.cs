/*
 * A UserControl whose only state is a style for a UsageLevelBar, defaulting to the application's
 * resource keyed by the UsageLevelBar type.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Tells designers that UsageLevelBarStyle takes styles that target UsageLevelBar.
    /// </summary>
    [StyleTypedProperty(Property = "UsageLevelBarStyle", StyleTargetType = typeof(UsageLevelBar))]
    public class UsageLevelBarView : UserControl
    {
        /// <summary>
        /// The style for the usage level bar to use.
        /// </summary>
        public static readonly DependencyProperty UsageLevelBarStyleProperty =
            DependencyProperty.Register("UsageLevelBarStyle", typeof(Style), typeof (UsageLevelBarView),
                new UIPropertyMetadata(Application.Current.TryFindResource(typeof (UsageLevelBar))));
        
        public UsageLevelBarView()
        {
        }

        /// <summary>
        /// The default is looked up once, when the property is registered. A style added or
        /// replaced later is not picked up, and a missing resource leaves the default null.
        /// </summary>
        public Style UsageLevelBarStyle
        {
            get { return (Style) GetValue(UsageLevelBarStyleProperty); }
            set { SetValue(UsageLevelBarStyleProperty, value); }
        }
    }
}
