/*
 * Attached-property helper that gives any element a TouchContextMenu tied to an enum-selection
 * provider. Setting EnumSelectionsProvider to a non-null value creates a new service instance for
 * that element. The instance's Target setter binds the menu's DataContext to the element's
 * provider and its Style to the element's ContextMenuStyle value, sets the placement target, then
 * installs the menu as the element's context menu. Because the bindings read the element's
 * attached properties, later provider or style changes reach the menu through them. Each further
 * non-null change still creates another instance and menu.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    [StyleTypedProperty(StyleTargetType = typeof(TouchContextMenu), Property = "ContextMenuStyle")]
    public class MultiEnumSelectionContextMenuService
    {
        FrameworkElement _target;
        /// <summary>
        /// StaysOpen = false lets the menu close when the user clicks outside it. Each service
        /// instance owns its own menu.
        /// </summary>
        readonly TouchContextMenu _contextMenu = new TouchContextMenu { StaysOpen = false };

        /// <summary>
        /// Component resource key named ContextMenuStyle and scoped to this type, for finding a
        /// menu style in resources.
        /// </summary>
        public static ComponentResourceKey ContextMenuStyleKey = new ComponentResourceKey(typeof(MultiEnumSelectionContextMenuService), "ContextMenuStyle");

        public static readonly DependencyProperty EnumSelectionsProviderProperty = DependencyProperty.RegisterAttached("EnumSelectionsProvider", typeof(IHasEnumSelectionViewModels), typeof(MultiEnumSelectionContextMenuService), new PropertyMetadata(null, OnEnumSelectionsProviderChanged));
        public static readonly DependencyProperty ContextMenuStyleProperty = DependencyProperty.RegisterAttached("ContextMenuStyle", typeof(Style), typeof(MultiEnumSelectionContextMenuService), new PropertyMetadata(null));

        public static void SetEnumSelectionsProvider(DependencyObject element, IHasEnumSelectionViewModels value)
        {
            element.SetValue(EnumSelectionsProviderProperty, value);
        }
        public static IHasEnumSelectionViewModels GetEnumSelectionsProvider(DependencyObject element)
        {
            return (IHasEnumSelectionViewModels)element.GetValue(EnumSelectionsProviderProperty);
        }
        /// <summary>
        /// Runs on every change of the attached value. A null new value does nothing, so the menu
        /// installed earlier stays on the element. If d is not a FrameworkElement, Target is
        /// assigned null, and the setter returns at once because _target is already null.
        /// </summary>
        static void OnEnumSelectionsProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (GetEnumSelectionsProvider(d) != null)
            {
                var selector = new MultiEnumSelectionContextMenuService();
                selector.Target = d as FrameworkElement;
            }
        }

        public static void SetContextMenuStyle(DependencyObject element, Style value)
        {
            element.SetValue(ContextMenuStyleProperty, value);
        }
        public static Style GetContextMenuStyle(DependencyObject element)
        {
            return (Style)element.GetValue(ContextMenuStyleProperty);
        }

        public FrameworkElement Target
        {
            get
            {
                return _target;
            }
            // Private, so only the attached-property callback assigns it. Assigning the element it
            // already holds is ignored and does not rebind.
            private set
            {
                if (_target == value)
                    return;

                _target = value;

                UpdateContextMenu();
            }
        }

        /// <summary>
        /// The bindings are set before the menu is attached, so it already has its data context and
        /// style when ContextMenuService installs it. With a null Target, both bindings are cleared
        /// and no menu is installed.
        /// </summary>
        void UpdateContextMenu()
        {
            UpdateDataContextBinding();

            UpdateStyleBinding();

            _contextMenu.PlacementTarget = Target;

            if (Target != null)
                ContextMenuService.SetContextMenu(Target, _contextMenu);
        }

        void UpdateDataContextBinding()
        {
            if (Target == null)
            {
                BindingOperations.ClearBinding(_contextMenu, FrameworkElement.DataContextProperty);
                return;
            }

            // Binding through the attached property, instead of copying its current value, keeps
            // the menu's DataContext in step when the element's provider is replaced.
            _contextMenu.SetBinding(FrameworkElement.DataContextProperty, new Binding
            {
                Source = Target,
                Path = new PropertyPath(EnumSelectionsProviderProperty),
            });
        }

        void UpdateStyleBinding()
        {
            if (Target == null)
            {
                BindingOperations.ClearBinding(_contextMenu, FrameworkElement.StyleProperty);
                return;
            }

            // The menu's Style follows the element's ContextMenuStyle attached value in the same
            // way that its DataContext follows the provider.
            _contextMenu.SetBinding(FrameworkElement.StyleProperty, new Binding
            {
                Source = Target,
                Path = new PropertyPath(ContextMenuStyleProperty),
            });
        }

        /// <summary>
        /// Maps each item to its generated container and drops items that have none yet, since
        /// ContainerFromItem returns null for those, for example before the menu has been shown. It
        /// then casts the rest to MenuItem, and Cast throws if any container is of another type.
        /// </summary>
        IEnumerable<MenuItem> GetMenuItems()
        {
            return _contextMenu.ItemContainerGenerator.Items
                .Select(_contextMenu.ItemContainerGenerator.ContainerFromItem)
                .WhereNotNull().Cast<MenuItem>();
        }
    }
}
