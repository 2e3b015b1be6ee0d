/*
 * Code-behind for a sidebar view that exposes one drag-drop command for deleting items dropped
 * onto it. CanDelete accepts a drag only when its source parameter is a LayersStructureViewModel
 * or LayerBankCollectionViewModel whose SectionName is Destination. DeleteDropped then uses the
 * LayersStructureViewModel given as the target parameter. Depending on the exact type of the
 * dragged control's DataContext, it deletes a layer, a bank or a set of paths.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.LayerManager;
using PRIRORA.WpfCustomControls;
using PRIRORA.WpfCustomControls.PriroraDragDrop;

namespace PRIRORA.SetupMenu.Controls.Broadcast.LayerManager
{
    /// <summary>
    /// Interaction logic for LayerManagerSidebarContentView.xaml
    /// </summary>
    public partial class LayerManagerSidebarContentView
    {
        #region Dependency properties
        /// <summary>
        /// Created in the constructor, pairing the DeleteDropped action with the CanDelete filter.
        /// </summary>
        public DropCommand DeleteCommand
        {
            get { return (DropCommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }

        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register("DeleteCommand", typeof(DropCommand),
                typeof(LayerManagerSidebarContentView),
                new PropertyMetadata(null));
        #endregion

        #region Ctor
        /// <summary>
        /// Ctor
        /// Initialize DragDrop Commands
        /// </summary>
        public LayerManagerSidebarContentView()
        {
            InitializeComponent();

            DeleteCommand = new DropCommand(DeleteDropped, CanDelete);
        }
        #endregion

        #region DropCommands
        /// <summary>
        /// DropCommand Filter
        /// </summary>
        /// <param name="sender">Destination Area</param>
        /// <param name="args">containing information about source and target</param>
        /// <returns>true if source belongs to the destination section</returns>
        private static bool CanDelete(object sender, DropCommandArgs args)
        {
            bool retVal = false;
            // GetType() is compared exactly, so subclasses of these view models are rejected here.
            // A null SourceDropCommandParameter returns false.
            if (args.SourceDropCommandParameter == null) return retVal;
            // There is one branch per accepted parameter type; any other type leaves the result
            // false.
            if (args.SourceDropCommandParameter.GetType() == typeof(LayersStructureViewModel))
            {
                if (((LayersStructureViewModel)args.SourceDropCommandParameter).SectionName == LayerManagerUtils.SectionName.Destination)
                {
                    retVal = true;
                }
            }
            else if (args.SourceDropCommandParameter.GetType() == typeof(LayerBankCollectionViewModel))
            {
                if (((LayerBankCollectionViewModel)args.SourceDropCommandParameter).SectionName == LayerManagerUtils.SectionName.Destination)
                {
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// DropCommand
        /// </summary>
        /// <param name="sender">LayerBank Control</param>
        /// <param name="args">containing information about source and destination</param>
        private static void DeleteDropped(object sender, DropCommandArgs args)
        {
            // The target parameter must be the LayersStructureViewModel that performs the
            // deletion; otherwise the drop is ignored.
            LayersStructureViewModel structure = args.TargetDropCommandParameter as LayersStructureViewModel;
            if (structure == null) return;
            SelectionContentControl source = args.DragSource as SelectionContentControl;
            if (source == null) return;

            // Exact type comparison means a subclass of LayerBankBaseViewModel or PathViewModel
            // matches neither branch, and nothing is deleted.
            if (source.DataContext.GetType() == typeof (LayerBankBaseViewModel))
            {
                LayerBankBaseViewModel sourceModel = (LayerBankBaseViewModel) source.DataContext;
                LayerBankCollectionViewModel parameter = args.SourceDropCommandParameter as LayerBankCollectionViewModel;
                if (parameter == null) return;

                // CollectionType decides whether Regular is passed on as a layer or a bank; any
                // other CollectionType value deletes nothing.
                if (parameter.CollectionType == LayerManagerUtils.CollectionType.Layer)
                {
                    structure.DeleteLayer(sourceModel.Regular);
                }
                else if (parameter.CollectionType == LayerManagerUtils.CollectionType.Bank)
                {
                    structure.DeleteBank(sourceModel.Regular);
                }
            }
            else if (source.DataContext.GetType() == typeof(PathViewModel))
            {
                // Every element in the drag list is considered, not only the control under the
                // pointer. OfType drops data contexts that are not PathViewModel.
                List<FrameworkElement> elements = PriroraDragDrop.GetElementsToDragList(source);
                // For example, three dragged paths with PathRegular 1, 4 and 9 produce a single
                // DeletePaths call with the list [1, 4, 9].
                structure.DeletePaths(elements.Select(p => p.DataContext).OfType<PathViewModel>().Select(pathModel => pathModel.PathRegular).ToList());
            }
        }
        #endregion
    }
}
