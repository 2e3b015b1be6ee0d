/*
 * Builds the layer manager screen's view model from three children: a source layer-bank structure,
 * a destination layer-bank structure and a layer data sync model. It also sets up four drag-drop
 * groups for the view to bind. Loading into an assigner scope passes the scope unchanged to the
 * scoped children, so no prefix is added at this level.
 */
#region using

using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.LayerManager;
using PRIRORA.WpfCustomControls.PriroraDragDrop;
using PRIRORA.UIFramework;

#endregion

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.LayerManager
{
	public sealed class LayerManagerViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		#region Constructors

		public LayerManagerViewModel()
		{
			AddChildren(
                SourceLayerBankStructure = new LayersStructureViewModel(LayerManagerUtils.SectionName.Source),
                DestinationLayerBankStructure = new LayersStructureViewModel(LayerManagerUtils.SectionName.Destination),
                LayerDataSync = new LayerDataSyncViewModel());

            // Only the Paths group is set to Copy mode; the Banks and Layers groups keep the
            // DragDropGroup default.
            PathsDragDropGroup = new DragDropGroup
                                 {
                                     Name = "Paths",
                                     Mode = DragDropGroupMode.Copy
                                 };
            BanksDragDropGroup = new DragDropGroup {Name = "Banks"};
		    LayersDragDropGroup = new DragDropGroup {Name = "Layers"};
		    // The Bin group takes the other three groups as constructor arguments, so they must
		    // exist before it is built, which is why it is created last.
		    BinDragDropGroup = new DragDropGroup(PathsDragDropGroup, BanksDragDropGroup, LayersDragDropGroup)
		                       {
		                           Name = "Bin"
		                       };
		}

		#endregion

		#region Properties

		public LayersStructureViewModel SourceLayerBankStructure { get; set; }
        public LayersStructureViewModel DestinationLayerBankStructure { get; set; }

        public DragDropGroup PathsDragDropGroup { get; private set; }
        public DragDropGroup BanksDragDropGroup { get; private set; }
        public DragDropGroup LayersDragDropGroup { get; private set; }
        public DragDropGroup BinDragDropGroup { get; private set; }

		public LayerDataSyncViewModel LayerDataSync { get; private set; }

		#endregion

		#region Methods

	    public void LoadInScope(AssignerScope assignerScope)
	    {
		    this.LoadAllScopedChildren(assignerScope);
	    }

	    #endregion
	}
}
