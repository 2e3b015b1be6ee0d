/*
 * Lets the user pick a network adapter from a popup menu and passes the chosen adapter's key to
 * the view model. The menu is built fresh on each button click from the AvailableAdapters
 * dictionary, with one item per entry: the value is shown as the header and the key is carried in
 * Tag. The menu is attached to the right of the button that was clicked. Choosing an item hands
 * its Tag to DoSelectAdapter when the DataContext is a NetworkAdapterSelectionViewModel. The label
 * and the dictionary are dependency properties, so XAML can bind them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.SetupMenu.Controls.Broadcast.NetworkAdapters
{
    /// <summary>
    /// Interaction logic for NetworkAdapterSelectionNoEditControlView.xaml
    /// </summary>
    public partial class NetworkAdapterSelectionNoEditControlView
    {
        /// <summary>
        /// The default label text is used until a binding or setter supplies another value.
        /// </summary>
        public static readonly DependencyProperty NetworkLabelProperty =
            DependencyProperty.Register("NetworkLabel", typeof(string), typeof(NetworkAdapterSelectionNoEditControlView),
                new PropertyMetadata("Network label"));

        public string NetworkLabel
        {
            get { return (string)GetValue(NetworkLabelProperty); }
            set { SetValue(NetworkLabelProperty, value); }
        }

        /// <summary>
        /// There is no default metadata, so the value stays null until it is set, and the click
        /// handler then shows nothing.
        /// </summary>
        public static readonly DependencyProperty AvailableAdaptersProperty =
            DependencyProperty.Register("AvailableAdapters", typeof(Dictionary<string, string>), typeof(NetworkAdapterSelectionNoEditControlView));

        public Dictionary<string, string> AvailableAdapters
        {
            get { return (Dictionary<string, string>)GetValue(AvailableAdaptersProperty); }
            set { SetValue(AvailableAdaptersProperty, value); }
        }

        public NetworkAdapterSelectionNoEditControlView()
        {
            InitializeComponent();
        }
    
        private void SelectAdapterButton_OnClick(object sender, RoutedEventArgs e)
        {
            PriroraButton selectAdapterButton = sender as PriroraButton;
            // A sender that is not a PriroraButton, or a null or empty dictionary, means no menu
            // is shown.
            if (selectAdapterButton != null && AvailableAdapters != null && AvailableAdapters.Any())
            {
                TouchContextMenu menu = new TouchContextMenu
                {
                    PlacementTarget = selectAdapterButton,
                    Placement = PlacementMode.Right,
                };

                // The key goes into Tag and is the value that reaches the view model; the display
                // value is used only as the header.
                foreach (var adapter in AvailableAdapters)
                {
                    MenuItem item = new MenuItem
                    {
                        Header = adapter.Value,
                        Tag = adapter.Key
                    };
                    item.Click += MenuItemOnClick;
                    if (ProcessUtil.ShouldHandleTouchEvents)
                    {
                        // When touch events are handled, TouchUp also routes to the same handler,
                        // so a touch can select without waiting for Click.
                        item.TouchUp += MenuItemOnClick;
                    }
                    menu.Items.Add(item);
                }
                // Each click replaces any earlier menu, so the items reflect the dictionary's
                // current contents.
                selectAdapterButton.ContextMenu = menu;
                selectAdapterButton.ContextMenu.IsOpen = !selectAdapterButton.ContextMenu.IsOpen;
            }
        }

        private void MenuItemOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            object dataContext = DataContext;
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null && dataContext != null)
            {
                NetworkAdapterSelectionViewModel selection = DataContext as NetworkAdapterSelectionViewModel;
                
                // The Tag is passed as an object; if the DataContext is not the expected view
                // model, the choice is ignored.
                selection?.DoSelectAdapter(menuItem.Tag);
            }
        }
    }
}
