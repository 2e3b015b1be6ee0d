/*
 * Code-behind for a panel in which a toggle button opens a colour context menu to its right and
 * stays checked only while the menu is open. Each colour entry is built from a data template. When
 * a template instance loads, the code finds its PART_ColourButton and hooks the click handler,
 * then unhooks it when the instance unloads. A click sends the colour button's string DataContext
 * to the GenericEnumValueNameAssignerControlViewModel bound to the selector button. Picking a
 * colour does not close the menu itself.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.LayerManager
{
    public partial class NameAndColourSettersPanel
    {
        public NameAndColourSettersPanel()
        {
            InitializeComponent();
        }

#region Methods

        private void ColourSelectorButton_OnClick(object sender, RoutedEventArgs e)
        {
            colourSelectorButton.Checked = !colourSelectorButton.Checked;
        }

        private void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            colourSelectorButton.Checked = false;
        }

        private void ColourSelectorButton_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            if(colourSelectorButton.Checked)
            {
                colourSelectorButton.ContextMenu.PlacementTarget = colourSelectorButton;
                colourSelectorButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
                colourSelectorButton.ContextMenu.IsOpen = true;
            }
            else
            {
                colourSelectorButton.ContextMenu.IsOpen = false;
            }
        }

#endregion

        /// <summary>
        /// Runs once for each loaded template instance and is paired with the unloaded handler, so
        /// a reloaded entry does not collect a second subscription.
        /// </summary>
        private void ColourButtonDataTemplate_OnLoaded(object sender, RoutedEventArgs e)
        {
            PriroraButton colourButton = FindColourButton(sender);

            if(colourButton != null)
            {
                colourButton.Click += colourPriroraButton_Click;
            }
        }

        private void colourPriroraButton_Click(object sender, RoutedEventArgs e)
        {
            PriroraButton rootButton = sender as PriroraButton;

            if(rootButton == null)
            {
                return;
            }

            // The view model comes from the selector button, not the clicked button, because the
            // clicked button's DataContext holds the colour value.
            GenericEnumValueNameAssignerControlViewModel genericEnumValueNameAssignerControlViewModel = colourSelectorButton.DataContext as GenericEnumValueNameAssignerControlViewModel;

            if(genericEnumValueNameAssignerControlViewModel == null)
            {
                return;
            }

            string value = rootButton.DataContext as string;

            if(value == null)
            {
                return;
            }

            genericEnumValueNameAssignerControlViewModel.RequestSetValue(value);
        }

        private void ColourButtonDataTemplate_OnUnloaded(object sender, RoutedEventArgs e)
        {
            PriroraButton colourButton = FindColourButton(sender);

            if(colourButton != null)
            {
                colourButton.Click -= colourPriroraButton_Click;
            }
        }

        /// <summary>
        /// Returns null when the sender is not a ContentPresenter. Otherwise it looks up the named
        /// part inside the presenter's applied content template.
        /// </summary>
        private PriroraButton FindColourButton(object element)
        {
            ContentPresenter contentPresenter = element as ContentPresenter;

            if(contentPresenter == null)
            {
                return null;
            }

            return contentPresenter.ContentTemplate.FindName("PART_ColourButton", contentPresenter) as PriroraButton;
        }
    }
}
