/*
 * A base WPF control that lets a user set the meter type for one meter bridge slot through a popup
 * menu that is rebuilt on each button click. A click lists every regularity from the shared
 * MeterTypeGenerator. When the selected span has compatible FX racks, it also adds an "FX Meter"
 * branch, built recursively from rack and slot nodes. Choosing an item writes the value to the
 * MeterSlotConfigViewModel in DataContext and closes the menu, while a typed number reaches the
 * view model through the text-changed handler. Subclasses can react to a regularity choice by
 * overriding OnRegularityChanged.
 */
namespace PRIRORA.SetupMenu.Controls.Broadcast.MeterBridgeConfiguration
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using NetworkTypes;
    using ViewModels.Broadcast.MeterBridgeConfiguration;
    using ViewModels.Broadcast.MeterBridgeConfiguration.FX;
    using DisplayUtils;
    using TempestUtils;
    using UIFramework;
    using UtilsLib;
    using WpfCustomControls;
    using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

    public abstract class SlotConfigControlBase : UserControl
    {
        #region Fields

        /// <summary>
        /// Holds the top-level menu from the latest button click so that picking an FX slot deep in
        /// the cascade can close the whole menu; it is set to null after an FX pick.
        /// </summary>
        private TouchContextMenu meterTypeContextMenu;
        /// <summary>
        /// Looked up once in the constructor and applied to items that open a submenu; each use
        /// also checks it for null.
        /// </summary>
        private readonly Style menuItemWithArrowStyle;
        private readonly MeterTypeGenerator meterTypeGenerator = Singleton<MeterTypeGenerator>.Instance;

        #endregion

        #region Constructor

        protected SlotConfigControlBase()
        {
            // TryFindResource returns null instead of throwing when the key is missing, which the
            // assertion then reports.
            this.menuItemWithArrowStyle = (Style)this.TryFindResource("MenuItemWithArrow");
            PriroraAssert.Assert(this.menuItemWithArrowStyle != null);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Does nothing unless the sender is a PriroraButton and DataContext is a
        /// MeterSlotConfigViewModel; otherwise it builds a new menu and attaches it to the button.
        /// </summary>
        protected void MeterTypeButton_OnClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as PriroraButton;
            if (btn != null && this.DataContext as MeterSlotConfigViewModel != null)
            {
                this.meterTypeContextMenu = new TouchContextMenu
                {
                    PlacementTarget = btn,
                    Placement =
                        System.Windows.Controls.Primitives.
                        PlacementMode.Right
                };

                foreach (AssignerRegularity assignerRegularity in this.meterTypeGenerator.GetRegularities())
                {
                    var menuItem = new MenuItem
                    {
                        Header = AssignerRegularityNamesHelper.FullDisplayName(assignerRegularity),
                        Tag = assignerRegularity
                    };
                    menuItem.Click += this.RegularityMenuItem_ClickHandler;

                    // Touch input is wired only when the process says to handle it, and it routes
                    // to the same handler as Click.
                    if (ProcessUtil.ShouldHandleTouchEvents)
                    {
                        menuItem.TouchUp += this.RegularityMenuItem_ClickHandler;
                    }

                    this.meterTypeContextMenu.Items.Add(menuItem);
                }

                if (this.HasCompatibleFxRacks())
                {
                    // FX rack node
                    var fxSubMenuItem = new MenuItem {Header = "FX Meter"};
                    if (this.menuItemWithArrowStyle != null)
                    {
                        fxSubMenuItem.Style = this.menuItemWithArrowStyle;
                    }

                    // Keeps the menu open when the branch is clicked, so
                    // MainFxMenuItem_ClickHandler can show the child menu instead.
                    fxSubMenuItem.StaysOpenOnClick = true;
                    IEnumerable<RackNode> rackNodes = this.meterTypeGenerator.GetRackNodes();
                    this.PopulateFxMenu(rackNodes, fxSubMenuItem);

                    fxSubMenuItem.Click += this.MainFxMenuItem_ClickHandler;

                    if (ProcessUtil.ShouldHandleTouchEvents)
                    {
                        fxSubMenuItem.TouchUp += this.MainFxMenuItem_ClickHandler;
                    }

                    this.meterTypeContextMenu.Items.Add(fxSubMenuItem);
                }
               
                btn.ContextMenu = this.meterTypeContextMenu;
                btn.ContextMenu.IsOpen = !btn.ContextMenu.IsOpen;
            }
        }

        /// <summary>
        /// Each node becomes a MenuItem in a new TouchContextMenu that is attached as the parent's
        /// ContextMenu rather than its Items, so children appear only when
        /// MainFxMenuItem_ClickHandler opens them. Nodes with children are treated as racks and are
        /// skipped when no slot suits the selected span. SlotNode leaves are skipped when their
        /// effect type does not suit the span. A leaf of any other type is still added, but with no
        /// tag or handler.
        /// </summary>
        private void PopulateFxMenu(IEnumerable<MenuListNode> nodes, MenuItem parentMenuItem)
        {
            MenuListNode[] nodeArray = nodes.ToArray<MenuListNode>();
            var childMenu = new TouchContextMenu();
            parentMenuItem.ContextMenu = childMenu;

            foreach (MenuListNode menuListNode in nodeArray)
            {
                var childMenuItem = new MenuItem
                {
                    Header = menuListNode.DisplayString
                };
                if (menuListNode.ReadOnlyChildren.Any<MenuListNode>())
                {
                    PriroraAssert.Assert(menuListNode is RackNode);
                    // The cast relies on the assertion above that every node with children is a
                    // RackNode.
                    if (!((RackNode)menuListNode).HasValidSlotNodes(this.GetViewModel().SelectedSpanItem))
                    {
                        continue;
                    }
                    if (this.menuItemWithArrowStyle != null)
                    {
                        childMenuItem.Style = this.menuItemWithArrowStyle;
                    }
                    childMenuItem.StaysOpenOnClick = true;

                    childMenuItem.Click += this.MainFxMenuItem_ClickHandler;

                    if (ProcessUtil.ShouldHandleTouchEvents)
                    {
                        childMenuItem.TouchUp += this.MainFxMenuItem_ClickHandler;
                    }

                    this.PopulateFxMenu(menuListNode.ReadOnlyChildren.ToArray<MenuListNode>(), childMenuItem);
                }
                else
                {
                    SlotNode slotNode = menuListNode as SlotNode;
                    if (slotNode != null)
                    {
                        if (!slotNode.HasValidEffectType(this.GetViewModel().SelectedSpanItem))
                        {
                            continue;
                        }
                        // FxSubMenuItem_ClickHandler reads this tag back and passes it to
                        // SetRackSlot only if it is an int.
                        childMenuItem.Tag = slotNode.RackSlotRegular;
                        childMenuItem.Click += this.FxSubMenuItem_ClickHandler;

                        if (ProcessUtil.ShouldHandleTouchEvents)
                        {
                            childMenuItem.TouchUp += this.FxSubMenuItem_ClickHandler;
                        }
                    }
                }
                childMenu.Items.Add(childMenuItem);
            }
        }

        /// <summary>
        /// Text that is not a whole number leaves the view model unchanged: "12" calls
        /// SetPathRegular(12), while "12a" or an empty box does nothing.
        /// </summary>
        protected void RegularTextBox_OnTextChanged(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as MeterSlotConfigViewModel;
            if (vm == null)
            {
                return;
            }

            var textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            int valueRegular;
            if (int.TryParse(textBox.Text, out valueRegular))
            {
                vm.SetPathRegular(valueRegular);
            }
        }

        /// <summary>
        /// Opens the item's own ContextMenu to its right, because PopulateFxMenu puts children
        /// there rather than in Items.
        /// </summary>
        protected void MainFxMenuItem_ClickHandler(object sender, RoutedEventArgs e)
        {
            MenuItem senderMenuItem = sender as MenuItem;
            if (senderMenuItem != null)
            {
                OpenContextMenu(senderMenuItem.ContextMenu, senderMenuItem);
                senderMenuItem.IsSubmenuOpen = true;
            }
        }

        private void FxSubMenuItem_ClickHandler(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as MeterSlotConfigViewModel;
            if (vm == null)
            {
                return;
            }

            var senderMenuItem = sender as MenuItem;
            if (senderMenuItem == null)
            {
                return;
            }
            var tag = senderMenuItem.Tag;
            // A tag of any other type skips the update, but the menu is still closed below.
            if (tag is int)
            {
                var effectRack = (int)tag;
                vm.SetRackSlot(effectRack);
            }
            if (this.meterTypeContextMenu == null)
            {
                return;
            }

            // Closing the top-level menu also hides the nested menus opened from it, and clearing
            // the field drops the reference until the next button click.
            this.meterTypeContextMenu.IsOpen = false;
            this.meterTypeContextMenu = null;
        }

        private static void OpenContextMenu(ContextMenu contextMenu, FrameworkElement placementTarget)
        {
            contextMenu.PlacementTarget = placementTarget;
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            contextMenu.IsOpen = true;
        }

        protected void RegularityMenuItem_ClickHandler(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as MeterSlotConfigViewModel;
            if (vm == null)
            {
                return;
            }

            var senderMenuItem = sender as MenuItem;
            if (senderMenuItem == null)
            {
                return;
            }

            // The tag holds a boxed AssignerRegularity, so the as-cast gives null for any other
            // tag and the view model is not touched.
            AssignerRegularity? assignerRegularity = senderMenuItem.Tag as AssignerRegularity?;
            if (assignerRegularity != null)
            {
                vm.SetPathType(assignerRegularity.Value);
                this.OnRegularityChanged();
            }
            // Only the item's direct parent is closed, which for regularity items is the top-level
            // menu.
            var parentContextMenu = senderMenuItem.Parent as ContextMenu;
            if (parentContextMenu != null)
            {
                parentContextMenu.IsOpen = false;
            }
        }

        #endregion

        #region Methods

        private bool HasCompatibleFxRacks()
        {
            // True when at least one FX rack type is compatible with the span currently selected
            // in the view model.
            return NetworkTypes.MeterBridgeConfig.Helpers.GetFxRackTypesCompatibleWithSpan(this.GetViewModel().SelectedSpanItem).Any();
        }

        /// <summary>
        /// Returns null after asserting when DataContext is not a MeterSlotConfigViewModel.
        /// </summary>
        private MeterSlotConfigViewModel GetViewModel()
        {
            var viewModel = this.DataContext as MeterSlotConfigViewModel;
            if (viewModel == null)
            {
                PriroraAssert.Assert(false, "DataContext is incorrect type.");
                return null;
            }
            return viewModel;
        }

        /// <summary>
        /// Called after a regularity choice has been applied to the view model; it does nothing
        /// unless a subclass overrides it.
        /// </summary>
        protected virtual void OnRegularityChanged()
        {
        }

        #endregion
    }
}
