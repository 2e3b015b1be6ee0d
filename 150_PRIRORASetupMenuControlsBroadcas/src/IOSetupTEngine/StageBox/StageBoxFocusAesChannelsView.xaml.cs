/*
 * Code-behind for a view with two horizontally scrolling list boxes, one for inputs and one for
 * outputs, that holds the AES channel pairs. When input ends on either list, the other list's
 * selection is cleared and the list that got the input is published through CurrentListBox. Each
 * list has left and right buttons that move its scroll offset one unit per click. Those buttons
 * are enabled and disabled from the scroll viewer's offset, viewport and extent. A new data
 * context scrolls the list back to its left end and resets both of its buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.TempestUtils;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine.StageBox
{
    /// <summary>
    /// StageBoxFocusAesChannelsView.xaml 的交互逻辑
    /// </summary>
    public partial class StageBoxFocusAesChannelsView
    {
        #region Properties

        /// <summary>
        /// Registers CurrentListBox with a null default; it stays null until a list box first
        /// receives input through ListBox_OnInputUp.
        /// </summary>
        public static readonly DependencyProperty CurrentListBoxProperty =
            DependencyProperty.Register("CurrentListBox", typeof(ListBox), typeof(StageBoxFocusAesChannelsView),
                new PropertyMetadata(null));

        public ListBox CurrentListBox
        {
            get { return (ListBox)GetValue(CurrentListBoxProperty) ; }
            set { SetValue(CurrentListBoxProperty, value); }
        }

        /// <summary>
        /// Registers ChannelSwitchesEnabled with a default of false; nothing in this code-behind
        /// reads or writes it after registration.
        /// </summary>
        public static readonly DependencyProperty ChannelSwitchesEnabledProperty =
            DependencyProperty.Register("ChannelSwitchesEnabled", typeof(Boolean), typeof(StageBoxFocusAesChannelsView),
                new PropertyMetadata(false));

        public Boolean ChannelSwitchesEnabled
        {
            get { return (Boolean) GetValue(ChannelSwitchesEnabledProperty) ; }
            set { SetValue(ChannelSwitchesEnabledProperty, value); }
        }

        #endregion


        public StageBoxFocusAesChannelsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles input ending on either list box, for both mouse and touch. Selection is kept to
        /// at most one list at a time, and the last list to get input is published.
        /// </summary>
        private void ListBox_OnInputUp(object sender, System.Windows.Input.InputEventArgs e)
        {
            // Touch events are ignored when ProcessUtil.ShouldHandleTouchEvents is false; other
            // input kinds always go on.
            if (e is System.Windows.Input.TouchEventArgs && !ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }

            // Senders that are not a PriroraListBox fall through, leaving both selections and
            // CurrentListBox unchanged.
            PriroraListBox senderListBox = sender as PriroraListBox;

            if (senderListBox != null)
            {
                if (InputsViewListBox == senderListBox)
                {
                    // Clears the selection of the opposite list. The index is set before the item
                    // and the value are set to null.
                    OutputsViewListBox.SelectedIndex = 0;
                    OutputsViewListBox.SelectedItem = null;
                    OutputsViewListBox.SelectedValue = null;
                }

                if (OutputsViewListBox == senderListBox)
                {
                    InputsViewListBox.SelectedIndex = 0;
                    InputsViewListBox.SelectedItem = null;
                    InputsViewListBox.SelectedValue = null;
                }

                // Updated after the opposite list is cleared, so bindings to CurrentListBox see
                // the list that was just used.
                CurrentListBox = senderListBox;
            }
        }

        #region Event Handlers
        /// <summary>
        /// Shows only channel pairs whose Enabled flag is true. Items that are not an
        /// IChannelPairVm keep whatever Accepted value they arrived with.
        /// </summary>
        private void AesPairs_OnFilter(object sender, FilterEventArgs e)
        {
            IChannelPairVm filterItem = e.Item as IChannelPairVm;

            if (filterItem == null)
            {
                return;
            }

            e.Accepted = filterItem.Enabled;
        }

        #region Inputs View

        /// <summary>
        /// Disables the left button on load when the offset truncates to 0, since the list already
        /// starts at its left edge.
        /// </summary>
        private void InputsViewListBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            if ((int) InputsViewListBox.GetScrollViewer().HorizontalOffset == 0)
            {
                InputsGoLeftButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Moves one unit left. For example, an offset of 1 gives a newPosition of 0, scrolls
        /// there, enables the right button and disables the left button. At an offset of 0 nothing
        /// scrolls, because newPosition is -1.
        /// </summary>
        private void InputsGoLeftButton_OnClick(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollingView = InputsViewListBox.GetScrollViewer();

            double newPosition = scrollingView.HorizontalOffset - 1;

            if (scrollingView.HorizontalOffset > 0)
            {
                scrollingView.ScrollToHorizontalOffset(newPosition);
                InputsGoRightButton.IsEnabled = true;
            }

            // The cast truncates toward zero, so any newPosition between -1 and 1 counts as 0. For
            // example, an offset of 0.5 gives -0.5, which still disables the button.
            if ((int) newPosition == 0)
            {
                InputsGoLeftButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Moves one unit right only while the viewport would still fit inside the extent. For
        /// example, with an extent of 10, a viewport of 8 and an offset of 1, newPosition is 2 and
        /// scrollLimit is 10. The list scrolls and the right button is disabled because 10 equals
        /// 10.
        /// </summary>
        private void InputsGoRightButton_OnClick(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollingView = InputsViewListBox.GetScrollViewer();

            double newPosition = scrollingView.HorizontalOffset + 1;

            double scrollLimit = scrollingView.ViewportWidth + newPosition;

            if (scrollingView.ExtentWidth >= scrollLimit)
            {
                scrollingView.ScrollToHorizontalOffset(newPosition);
                InputsGoLeftButton.IsEnabled = true;
            }

            // Compares truncated widths. A step that falls short of the end exactly, or one that
            // was refused because it overshoots, does not disable the button.
            if ((int) scrollingView.ExtentWidth == (int) scrollLimit)
            {
                InputsGoRightButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// On a new data context, returns the list to its left end when it has items and is
        /// scrolled. The buttons are then reset whatever the list holds.
        /// </summary>
        private void InputsViewListBox_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            PriroraListBox inputsView = sender as PriroraListBox;

            if (inputsView != null && inputsView.HasItems && inputsView.ScrollViewer.HorizontalOffset > 0)
            {
                inputsView.ScrollViewer.ScrollToLeftEnd();
            }

            InputsGoLeftButton.IsEnabled = false;
            InputsGoRightButton.IsEnabled = true;
        }

        #endregion

        #region Outputs View

        /// <summary>
        /// Same as the inputs version: the outputs left button starts disabled when the offset
        /// truncates to 0.
        /// </summary>
        private void OutputsViewListBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            if ((int) OutputsViewListBox.GetScrollViewer().HorizontalOffset == 0)
            {
                OutputsGoLeftButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Mirrors InputsGoLeftButton_OnClick for the outputs list, with the same one-unit step and
        /// the same truncation rule for disabling.
        /// </summary>
        private void OutputsGoLeftButton_OnClick(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollingView = OutputsViewListBox.GetScrollViewer();

            double newPosition = scrollingView.HorizontalOffset - 1;

            if (scrollingView.HorizontalOffset > 0)
            {
                scrollingView.ScrollToHorizontalOffset(newPosition);
                OutputsGoRightButton.IsEnabled = true;
            }

            if ((int) newPosition == 0)
            {
                OutputsGoLeftButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Mirrors InputsGoRightButton_OnClick for the outputs list; a step is only taken while the
        /// extent is at least the viewport plus the new offset.
        /// </summary>
        private void OutputsGoRightButton_OnClick(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollingView = OutputsViewListBox.GetScrollViewer();

            double newPosition = scrollingView.HorizontalOffset + 1;

            double scrollLimit = scrollingView.ViewportWidth + newPosition;

            if (scrollingView.ExtentWidth >= scrollLimit)
            {
                scrollingView.ScrollToHorizontalOffset(newPosition);
                OutputsGoLeftButton.IsEnabled = true;
            }

            if ((int) scrollingView.ExtentWidth == (int) scrollLimit)
            {
                OutputsGoRightButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Mirrors the inputs data-context reset: scrolls back to the left end and puts the outputs
        /// buttons into the left-disabled, right-enabled state.
        /// </summary>
        private void OutputsViewListBox_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            PriroraListBox outputsView = sender as PriroraListBox;

            if (outputsView != null && outputsView.HasItems && outputsView.ScrollViewer.HorizontalOffset > 0)
            {
                outputsView.ScrollViewer.ScrollToLeftEnd();
            }

            OutputsGoLeftButton.IsEnabled = false;
            OutputsGoRightButton.IsEnabled = true;
        }

        #endregion

        #endregion
    }

}
