/*
 * Shows a context-menu button that can carry a title and controls which side its popup opens on.
 * When a menu item is chosen, its CommandParameter is passed as a string to the DataContext
 * through IValueNameDisplayAndSelection.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows;
using PRIRORA.WpfCustomControls;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class ValueNameSelectionButtonView : PriroraContextMenuButton
    {
        public ValueNameSelectionButtonView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// By default the popup opens to the left.
        /// </summary>
        public static readonly DependencyProperty PopupPlacementProperty =
            DependencyProperty.Register("PopupPlacement", typeof(PlacementMode), typeof(ValueNameSelectionButtonView), new PropertyMetadata(PlacementMode.Left));

        public static readonly DependencyProperty ButtonTitleProperty =
            DependencyProperty.Register("ButtonTitle", typeof(string), typeof(ValueNameSelectionButtonView), new PropertyMetadata(""));

        public PlacementMode PopupPlacement
        {
            get => (PlacementMode)GetValue(PopupPlacementProperty);
            set
            {
                // Values other than Left or Right are silently ignored here. XAML and bindings
                // call SetValue directly, though, so this check only covers code that goes through
                // the property.
                if( value == PlacementMode.Left || value == PlacementMode.Right )
                {
                    SetValue(PopupPlacementProperty, value);
                }
            }
        }

        public string ButtonTitle
        {
            get => (string)GetValue(ButtonTitleProperty);
            set => SetValue(ButtonTitleProperty, value);
        }

        /// <summary>
        /// Nothing is requested if the DataContext does not implement the interface. A
        /// CommandParameter that is not a string arrives as null.
        /// </summary>
        protected override void SelectValueFromMenuItem( MenuItem menuItem )
        {
            (DataContext as IValueNameDisplayAndSelection)?.RequestSetValue(menuItem.CommandParameter as string);
        }
    }
}
