/*
 * Code-behind for a control that loads its XAML layout and exposes one string dependency property,
 * RouteLabel, which the layout can bind to.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen
{
    /// <summary>
    /// Interaction logic for RouteIndicatorControl.xaml
    /// </summary>
    public partial class RouteIndicatorControl : UserControl
    {
        public RouteIndicatorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to an empty string, so an unset label reads as empty and not as null.
        /// </summary>
        public static readonly DependencyProperty RouteLabelProperty = DependencyProperty.Register(
            "RouteLabel", typeof (string), typeof (RouteIndicatorControl), new PropertyMetadata(string.Empty));

        public string RouteLabel
        {
            get { return (string) GetValue(RouteLabelProperty); }
            set { SetValue(RouteLabelProperty, value); }
        }
    }
}
