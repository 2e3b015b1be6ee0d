/*
 * Code-behind for a panel of layer bank selection controls: it forwards clicks and touches to view
 * models and defines two drag-drop commands. Pressing or touching a selection control raises a
 * press on its LayerBankBaseViewModel's Selected, and the left and right buttons call GoLeft or
 * GoRight on the panel's LayerBankCollectionViewModel. Both drop commands run MoveLayerBank, which
 * calls SetBank on the collection view model carried as the source drop command parameter, passing
 * the source and destination Regular values. The two commands differ only in their filter: one
 * requires a shared drag-drop group, the other requires different Regular values. The constructor
 * creates both commands and exposes them as dependency properties so XAML can bind to them.
 */
using System.Windows;
using System.Windows.Input;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.LayerManager;
using PRIRORA.WpfCustomControls;
using PRIRORA.WpfCustomControls.PriroraDragDrop;

namespace PRIRORA.SetupMenu.Controls.Broadcast.LayerManager
{
    /// <summary>
    /// Interaction logic for LayerBankCollectionPanel.xaml
    /// </summary>
    public partial class LayerBankCollectionPanel
    {
        #region Dependency Properties
        /// <summary>
        /// Set in the constructor to a command that moves a bank between two selection controls in
        /// the same drag-drop group.
        /// </summary>
        public DropCommand SourceToDestinationLayerBankDropCommand
        {
            get { return (DropCommand)GetValue(SourceToDestinationLayerBankDropCommandProperty); }
            set { SetValue(SourceToDestinationLayerBankDropCommandProperty, value); }
        }

        public static readonly DependencyProperty SourceToDestinationLayerBankDropCommandProperty =
            DependencyProperty.Register("SourceToDestinationLayerBankDropCommand", typeof(DropCommand),
                typeof(LayerBankCollectionPanel),
                new PropertyMetadata(null));

        /// <summary>
        /// Set in the constructor to a command with the same move action, but it only accepts drops
        /// where source and target have different Regular values.
        /// </summary>
        public DropCommand LayerBankSideSwapCommand
        {
            get { return (DropCommand)GetValue(LayerBankSideSwapCommandProperty); }
            set { SetValue(LayerBankSideSwapCommandProperty, value); }
        }

        public static readonly DependencyProperty LayerBankSideSwapCommandProperty =
            DependencyProperty.Register("LayerBankSideSwapCommand", typeof(DropCommand),
                typeof(LayerBankCollectionPanel),
                new PropertyMetadata(null));

        #endregion
        #region Ctor

        /// <summary>
        /// Ctor
        /// Initialize DragDrop Commands
        /// </summary>
        public LayerBankCollectionPanel()
        {
            InitializeComponent();

            // The same MoveLayerBank action is paired with two different filters, so the two
            // commands run identical moves under different acceptance rules.
            SourceToDestinationLayerBankDropCommand = new DropCommand(MoveLayerBank, CanDropOnDestination);
            LayerBankSideSwapCommand = new DropCommand(MoveLayerBank, CanSwapSides);
        }
        #endregion

        /// <summary>
        /// Mouse and touch both route to SendSelected, so selection works with either kind of
        /// input.
        /// </summary>
        private void LayerBankSelectionControl_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            SendSelected(sender);
        }
        private void LayerBankSelectionControl_OnTouchDown(object sender, TouchEventArgs e)
        {
            SendSelected(sender);
        }

        /// <summary>
        /// Sends Selected event of the viewmodel
        /// </summary>
        /// <param name="sender">SelectionControl</param>
        private static void SendSelected(object sender)
        {
            // Returns silently when the sender is not a SelectionContentControl or its DataContext
            // is not a LayerBankBaseViewModel.
            SelectionContentControl senderControl = sender as SelectionContentControl;
            if (senderControl == null) return;
            LayerBankBaseViewModel dataContext = senderControl.DataContext as LayerBankBaseViewModel;
            if (dataContext == null) return;
            dataContext.Selected.SendPress();
        }

        /// <summary>
        /// Shift Left through the the LayerBanks
        /// </summary>
        private void GoLeftButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Navigation acts on the panel's own DataContext and does nothing if that is not a
            // LayerBankCollectionViewModel.
            LayerBankCollectionViewModel dataContext = DataContext as LayerBankCollectionViewModel;
            if (dataContext == null) return;
            dataContext.GoLeft();
        }
        /// <summary>
        /// Shift Right through the the LayerBanks
        /// </summary>
        private void GoRightButton_OnClick(object sender, RoutedEventArgs e)
        {
            LayerBankCollectionViewModel dataContext = DataContext as LayerBankCollectionViewModel;
            if (dataContext == null) return;
            dataContext.GoRight();
        }

        #region DropCommands
        /// <summary>
        /// DropCommand Filter
        /// </summary>
        /// <param name="sender">LayerBank Control</param>
        /// <param name="args">containing information about source and destination</param>
        /// <returns>true if source and target share the same drag drop group</returns>
        private static bool CanDropOnDestination(object sender, DropCommandArgs args)
        {
            bool retVal = false;
            SelectionContentControl sourceControl = args.DragSource as SelectionContentControl;
            SelectionContentControl destinationControl = args.DropTarget as SelectionContentControl;
            if (sourceControl == null || destinationControl == null) return retVal;

            // Only the drag-drop group attached values decide here, and the view models are not
            // inspected.
            if (PriroraDragDrop.GetDragDropGroup(sourceControl) == PriroraDragDrop.GetDragDropGroup(destinationControl))
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// DropCommand Filter
        /// </summary>
        /// <param name="sender">LayerBank Control</param>
        /// <param name="args">containing information about source and destination</param>
        /// <returns>true if Regulars are different</returns>
        private static bool CanSwapSides(object sender, DropCommandArgs args)
        {
            bool retVal = false;
            SelectionContentControl sourceControl = args.DragSource as SelectionContentControl;
            SelectionContentControl destinationControl = args.DropTarget as SelectionContentControl;
            if (sourceControl == null || destinationControl == null) return retVal;
            LayerBankBaseViewModel source = sourceControl.DataContext as LayerBankBaseViewModel;
            LayerBankBaseViewModel destination = destinationControl.DataContext as LayerBankBaseViewModel;
            if (source == null || destination == null) return retVal;
            // For example, source Regular 2 onto destination 5 gives true, while dropping a bank
            // onto itself compares 2 with 2 and gives false.
            if (source.Regular != destination.Regular)
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// DropCommand
        /// </summary>
        /// <param name="sender">LayerBank Control</param>
        /// <param name="args">containing information about source and destination</param>
        private static void MoveLayerBank(object sender, DropCommandArgs args)
        {
            // Unlike the filters, this casts to FrameworkElement, so any element whose DataContext
            // is a LayerBankBaseViewModel is accepted.
            FrameworkElement source = args.DragSource as FrameworkElement;
            FrameworkElement destination = args.DropTarget as FrameworkElement;
            if (source == null || destination == null) return;
            LayerBankBaseViewModel sourceModel = source.DataContext as LayerBankBaseViewModel;
            LayerBankBaseViewModel destinationModel = destination.DataContext as LayerBankBaseViewModel;
            if (sourceModel == null || destinationModel == null) return;
            // The collection to change comes from the source's drop command parameter, not from
            // this panel's DataContext; if it is missing, the drop does nothing.
            LayerBankCollectionViewModel parameter = args.SourceDropCommandParameter as LayerBankCollectionViewModel;
            if (parameter == null) return;
            int traverseObject = destinationModel.Regular;
            // For example, dragging the bank with Regular 3 onto the bank with Regular 7 calls
            // SetBank(3, 7).
            parameter.SetBank(sourceModel.Regular, traverseObject);
        }
        #endregion

    }
}
