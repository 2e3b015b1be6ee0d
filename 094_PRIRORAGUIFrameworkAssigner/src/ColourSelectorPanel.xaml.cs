/*
 * Couples a toggle button to a colour context menu and routes colour picks to the bound view
 * model. Clicking the button flips its Checked state, and the CheckedChanged handler opens or
 * closes the menu beside it; closing the menu by any route clears Checked again. Each colour
 * button generated from the item data template gains a Click handler when it loads and loses it
 * when it unloads. A click passes the button's LedColourType to the ISelectsColour found on the
 * selector button's DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for ColourSelectorPanel.xaml
    /// </summary>
    public partial class ColourSelectorPanel
    {
        public ColourSelectorPanel()
        {
            InitializeComponent();
        }

        private void ColourSelectorButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Opening is not done here; flipping Checked raises CheckedChanged, which shows or
            // hides the menu.
            ColourSelectorButton.Checked = !ColourSelectorButton.Checked;

        }

        private void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            // Keeps the toggle in step when the menu closes without a button click, such as a
            // click elsewhere, so the next click opens it again.
            ColourSelectorButton.Checked = false;
        }

        private void ColourSelectorButton_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            // With no menu attached, the toggle still flips but nothing is shown.
            if (ColourSelectorButton.ContextMenu == null)
            {
                return;
            }

            if (ColourSelectorButton.Checked)
            {
                ColourSelectorButton.ContextMenu.PlacementTarget = ColourSelectorButton;
                ColourSelectorButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
                ColourSelectorButton.ContextMenu.IsOpen = true;
            }
            else
            {
                ColourSelectorButton.ContextMenu.IsOpen = false;
            }
        }

        private void ColourButtonDataTemplate_OnLoaded(object sender, RoutedEventArgs e)
        {
            var colourPriroraButton = GetColourButton(sender);

            if (colourPriroraButton != null)
            {
                // Attached on Loaded and removed on Unloaded so a template instance that is loaded
                // again does not end up with two handlers.
                colourPriroraButton.Click += colourPriroraButton_Click;
            }
        }

        void colourPriroraButton_Click(object sender, RoutedEventArgs e)
        {
            PriroraButton colourPriroraButton = sender as PriroraButton;

            if (colourPriroraButton == null)
            {
                return;
            }

            // Colour picks are sent to the selector button's DataContext, not to the clicked
            // item's own DataContext.
            if (!(ColourSelectorButton.DataContext is ISelectsColour colourSource))
            {
                return;
            }

            LedColourType colourChoice;
            // Buttons whose DataContext is not an LedColourType are ignored.
            if (colourPriroraButton.DataContext is LedColourType)
            {
                colourChoice = (LedColourType) colourPriroraButton.DataContext;
                colourSource.SelectColour(colourChoice);
            }
        }

        private void ColourButtonDataTemplate_OnUnloaded(object sender, RoutedEventArgs e)
        {
            var colourPriroraButton = GetColourButton(sender);

            if (colourPriroraButton != null)
            {
                colourPriroraButton.Click -= colourPriroraButton_Click;
            }
        }

        private PriroraButton GetColourButton(object generatedDataTemplateInstance)
        {
            var contentPresenter = generatedDataTemplateInstance as ContentPresenter;
            if (contentPresenter == null)
            {
                return null;
            }

            // The colour button is looked up by the name PART_ColourButton inside the presenter's
            // generated template; a sender that is not a ContentPresenter, or a template without
            // that part, yields null.
            return contentPresenter.ContentTemplate.FindName("PART_ColourButton", contentPresenter) as PriroraButton;
        }
    }
}
