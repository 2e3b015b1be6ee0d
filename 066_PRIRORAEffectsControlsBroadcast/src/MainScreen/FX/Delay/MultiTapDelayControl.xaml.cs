/*
 * Builds a column of tap-select buttons from the bound multi-tap delay view model. When the
 * DataContext becomes that view model, its tap count is cached and the grid is rebuilt. The select
 * panel shows only when there is more than one tap, and each button binds to the matching entries
 * of the view model's tap-select lists.
 */
using PRIRORA.Effects.ViewModels.Delay.MultiTapDelay;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Delay
{
    public partial class MultiTapDelayControl : UserControl
    {
        /// <summary>
        /// Copied from the view model only when the DataContext changes, so later changes to
        /// NumTaps do not rebuild the buttons.
        /// </summary>
        private int numTaps;
        private MultiTapDelayMainViewVm viewModel = null;

        public MultiTapDelayControl()
        {
            DataContextChanged += OnDataContextChanged;
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (DataContext == null)
                return;

            viewModel = DataContext as MultiTapDelayMainViewVm;
            if (viewModel == null)
                return;
            numTaps = viewModel.NumTaps;

            BuildTapButtons();
        }

        private void BuildTapButtons()
        {
            tapGrid.Children.Clear();
            // Keeps row 0 and drops every later row, so repeated builds don't pile up rows.
            while (tapGrid.RowDefinitions.Count > 1)
                tapGrid.RowDefinitions.RemoveAt(tapGrid.RowDefinitions.Count - 1);

            if (numTaps > 1)
            {
                tapSelectPanel.Visibility = Visibility.Visible;

                for (int i = 0; i < numTaps; i++)
                {
                    // TapSelect and TapSelectMultiSwitch must each hold at least numTaps entries,
                    // or the indexing throws.
                    var multiLedSwitchHoldButtonView =
                        new GUIFramework.Assigner.MultiLedSwitchHoldButtonView
                        {
                            Content          = "T" + (i + 1),
                            HoldButtonStyle  = (Style) FindResource("HoldButtonWithContextMenuStyle"),
                            DataContext      = viewModel.TapSelect[i],
                            MultiSwitchViewModel = viewModel.TapSelectMultiSwitch[i]
                        };

                    multiLedSwitchHoldButtonView.SetValue(GUIFramework.Assigner.MultiSwitchContextMenuService
                                                                  .ContextMenuStyleProperty,
                                                          FindResource(GUIFramework.Assigner.MultiSwitchContextMenuService
                                                                               .ContextMenuStyleKey));

                    var rowDefinition = new RowDefinition();
                    tapGrid.RowDefinitions.Add(rowDefinition);

                    // Offset by one past the kept row 0, so with three taps, T1 to T3 land in rows
                    // 1, 2 and 3.
                    multiLedSwitchHoldButtonView.SetValue(Grid.RowProperty, i + 1);

                    tapGrid.Children.Add(multiLedSwitchHoldButtonView);
                }

                return;
            }

            // With zero or one tap, the grid stays empty and the panel is hidden.
            tapSelectPanel.Visibility = Visibility.Collapsed;
        }
    }
}
