/*
 * User control with a bindable title and a bindable scroll position view model; the code-behind
 * only stores their values.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for RoutesContextView.xaml.
    /// </summary>
    public partial class RoutesContextView : UserControl
    {
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public RealValueViewModel ScrollPosition
        {
            get { return (RealValueViewModel)GetValue(ScrollPositionProperty); }
            set { SetValue(ScrollPositionProperty, value); }
        }

        /// <summary>
        /// Used as TitleProperty's default metadata, so Title reads "Routes" until it is set or
        /// bound.
        /// </summary>
        public const string DefaultTitle = "Routes";

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(RoutesContextView), new PropertyMetadata(DefaultTitle));

        /// <summary>
        /// ScrollPosition defaults to null and has no change callback, so nothing in this class
        /// reacts when it is set.
        /// </summary>
        public static readonly DependencyProperty ScrollPositionProperty = DependencyProperty.Register("ScrollPosition", typeof(RealValueViewModel), typeof(RoutesContextView), new PropertyMetadata(null));

        public RoutesContextView()
        {
            InitializeComponent();
        }
    }
}
