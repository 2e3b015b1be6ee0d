/*
 * Attaches a touch context menu to any element that is given a switches provider, and keeps one
 * service object behind each such menu. Setting the attached SwitchesProvider creates the service.
 * Its Target setter binds the menu's DataContext to the provider and its Style to the element's
 * attached ContextMenuStyle, then installs the menu on the element. Once the menu's item
 * containers are generated, each item's Click and TouchUp run that item's press command and close
 * the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    [StyleTypedProperty(StyleTargetType = typeof(TouchContextMenu), Property = "ContextMenuStyle")]
    public class MultiSwitchContextMenuService
    {
        #region DependencyProperties

        public static readonly DependencyProperty SwitchesProviderProperty = DependencyProperty.RegisterAttached("SwitchesProvider", typeof(IHasLedSwitchViewModels), typeof(MultiSwitchContextMenuService), new PropertyMetadata(null, OnSwitchesProviderChanged));

        public static void SetSwitchesProvider(DependencyObject element, IHasLedSwitchViewModels value)
        {
            element.SetValue(SwitchesProviderProperty, value);
        }

        public static IHasLedSwitchViewModels GetSwitchesProvider(DependencyObject element)
        {
            return (IHasLedSwitchViewModels) element.GetValue(SwitchesProviderProperty);
        }

        private static void OnSwitchesProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Once the element carries a TouchContextMenu, later provider changes need no new
            // service, because the menu's DataContext binding already follows the new value.
            if (ContextMenuService.GetContextMenu(d) is TouchContextMenu)
            {
                return; // already have our own instance
            }

            if (GetSwitchesProvider(d) != null) // bound value set?
            {
                // The new instance is not stored here; it stays reachable through the handlers it
                // hooks on the menu it installs on the element. If d is not a FrameworkElement,
                // Target is set to null, which equals its initial value, so nothing is bound or
                // installed.
                new MultiSwitchContextMenuService { Target = d as FrameworkElement };
            }
        }

        /// <summary>
        /// Resource keys owned by this type, used to look up the normal and wider menu styles in
        /// resource dictionaries.
        /// </summary>
        public static ComponentResourceKey ContextMenuStyleKey = new ComponentResourceKey(typeof(MultiSwitchContextMenuService), "ContextMenuStyle");

        public static readonly DependencyProperty ContextMenuStyleProperty = DependencyProperty.RegisterAttached("ContextMenuStyle", typeof(Style), typeof(MultiSwitchContextMenuService), new PropertyMetadata(null));

        public static void SetContextMenuStyle(DependencyObject element, Style value)
        {
            element.SetValue(ContextMenuStyleProperty, value);
        }

        public static Style GetContextMenuStyle(DependencyObject element)
        {
            return (Style) element.GetValue(ContextMenuStyleProperty);
        }

        public static ComponentResourceKey WiderContextMenuStyleKey = new ComponentResourceKey(typeof(MultiSwitchContextMenuService), "WiderContextMenuStyle");
        
        #endregion //DependencyProperties

        private FrameworkElement target;

        /// <summary>
        /// With StaysOpen set to false, the menu closes when a click lands outside it.
        /// </summary>
        private readonly TouchContextMenu contextMenu = new TouchContextMenu {StaysOpen = false};

        public FrameworkElement Target
        {
            get => target;
            private set
            {
                if (target == value)
                {
                    return;
                }

                target = value;
                BindTarget();
            }
        }
        
        private MultiSwitchContextMenuService()
        {
            contextMenu.ItemContainerGenerator.StatusChanged += OnItemContainerGeneratorOnStatusChanged;
            // At construction the menu has no items yet, so this call finds nothing; the hookup
            // that matters happens later, in the generator status handler.
            HookEvents();
        }

        private void BindTarget()
        {
            SetupDataContext();
            SetupContextMenuStyle();
            contextMenu.PlacementTarget = Target;
            if (Target != null)
            {
                ContextMenuService.SetContextMenu(Target, contextMenu);
            }
        }

        private void SetupDataContext()
        {
            if (Target == null)
            {
                BindingOperations.ClearBinding(contextMenu, FrameworkElement.DataContextProperty);
                return;
            }

            var dataContextBinding = new Binding {Source = Target, Path = new PropertyPath(SwitchesProviderProperty)};
            contextMenu.SetBinding(FrameworkElement.DataContextProperty, dataContextBinding);
        }

        private void SetupContextMenuStyle()
        {
            if (Target == null)
            {
                BindingOperations.ClearBinding(contextMenu, FrameworkElement.StyleProperty);
                return;
            }

            var styleBinding = new Binding {Source = Target, Path = new PropertyPath(ContextMenuStyleProperty)};
            contextMenu.SetBinding(FrameworkElement.StyleProperty, styleBinding);
        }

        private void HookEvents()
        {
            foreach (var item in GetMenuItems())
            {
                // Removing each handler before adding it keeps every item at exactly one
                // subscription, since containers are hooked again each time generation completes.
                item.Click -= Item_Click;
                item.Click += Item_Click;

                item.TouchUp -= Item_TouchUp;
                item.TouchUp += Item_TouchUp;
            }
        }

        private IEnumerable<MenuItem> GetMenuItems()
        {
            // Maps each item to its generated container, drops items that have no container yet,
            // and casts the rest; a container that is not a MenuItem makes the cast throw during
            // enumeration.
            return contextMenu.ItemContainerGenerator.Items
                .Select(contextMenu.ItemContainerGenerator.ContainerFromItem)
                .WhereNotNull()
                .Cast<MenuItem>();
        }

        private void PerformMenuOption(MenuItem item)
        {
            if (item.DataContext is LedSwitchAssignerControlViewModel viewModel)
            {
                viewModel.ActualPressCommand.Execute(null);
            }

            // Items marked StaysOpenOnClick keep the menu open, so several switches can be toggled
            // in one visit.
            if (!item.StaysOpenOnClick)
            {
                contextMenu.IsOpen = false;
            }
        }

        private void OnItemContainerGeneratorOnStatusChanged(object sender, EventArgs e)
        {
            if (contextMenu.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                HookEvents();
            }
        }

        private void Item_TouchUp(object sender, TouchEventArgs e)
        {
            // A touch release triggers the option only when ShouldHandleTouchEvents is true; Click
            // still covers mouse use.
            if (TempestUtils.ProcessUtil.ShouldHandleTouchEvents)
            {
                PerformMenuOption((MenuItem)sender);
            }
        }

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            PerformMenuOption((MenuItem) sender);
        }
    }
}
