namespace PRIRORA.ViewModel.LayerManager
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UIFramework.Assigner;
    using static PRIRORA.ViewModel.LayerManager.LayerManagerUtils;

    /// <summary>
    /// One instance backs either the source or the destination tile. Only the source side builds
    /// the system layer switch, and only the destination side has the delete handle.
    /// </summary>
    public class LayersStructureViewModel : ContainerViewModel
    {
        #region Fields
        /// <summary>
        /// Provides control of the current tile.
        /// </summary>
        private readonly IntAssignerControlViewModel currentTile;

        /// <summary>
        /// Provides the path copy command handle.
        /// </summary>
        private readonly LedBankCopyContainerAssignerControlViewModel bankCopyContainer;

        /// <summary>
        /// Provides the delete command handle.
        /// </summary>
        private readonly TileDeleteContainerAssignerControlViewModel tileDeleteContainer;

        /// <summary>
        /// Provides system layer access for the device interface.
        /// </summary>
        private LedSwitchAssignerControlViewModel systemLayersSelected;

        /// <summary>
        /// Provides user layer access for the device interface.
        /// </summary>
        private LedSwitchAssignerControlViewModel userLayersSelected;

        /// <summary>
        /// Provides the name of this collection.
        /// </summary>
        private SectionName sectionName;

        /// <summary>
        /// Provides the name of the selected tile.
        /// </summary>
        private string currentSelectedTileName;

        /// <summary>
        /// Provides the users layers.
        /// </summary>
        private LayerBankCollectionViewModel layers;

        /// <summary>
        /// Provides the users banks.
        /// </summary>
        private LayerBankCollectionViewModel banks;

        /// <summary>
        /// Provides cached access to pre-sorted paths.
        /// </summary>
        private readonly List<PathViewModel> pathsToDrag;

        /// <summary>
        /// Provides ordered access to the paths.
        /// </summary>
        private ObservableCollection<PathViewModel> paths;

        /// <summary>
        /// Provides the available tiles.
        /// </summary>
        private TileListViewModel availableTiles;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes an instance of the <see cref="LayersStructureViewModel" /> class.
        /// </summary>
        /// <param name="sectionName">The name of this instance.</param>
        public LayersStructureViewModel(SectionName sectionName)
        {
            SectionName = sectionName;

            Paths = new ObservableCollection<PathViewModel>();
            // Paths are numbered 1 to 16, so path regulars start at one, not zero.
            for (var index = 1; index <= 16; index++)
            {
                var path = new PathViewModel(index, sectionName.ToString());
                path.IsSelectedChanged += DirectoriesChecked;
                Paths.Add(path);
            }

            // The destination still gets a switch instance so bindings never see null, but it is
            // not a child and is never built into a scope.
            if (sectionName == SectionName.Source)
            {
                AddChildren(SystemLayersSelected = new LedSwitchAssignerControlViewModel());
            }
            else
            {
                SystemLayersSelected = new LedSwitchAssignerControlViewModel();
            }

            AddChildren(
                UserLayersSelected = new LedSwitchAssignerControlViewModel(),
                AvailableTiles = new TileListViewModel(),
                currentTile = new IntAssignerControlViewModel(),
                Layers = new LayerBankCollectionViewModel(CollectionType.Layer, sectionName),
                Banks = new LayerBankCollectionViewModel(CollectionType.Bank, sectionName));

            AddChildren(Paths);

            AddChildren(bankCopyContainer = new LedBankCopyContainerAssignerControlViewModel());

            if (sectionName == SectionName.Destination)
            {
                // tileDeleteContainer stays null on the source side, so the Delete methods do
                // nothing there.
                AddChildren(tileDeleteContainer = new TileDeleteContainerAssignerControlViewModel());
            }

            bankCopyContainer.BankContainerSet += BankCopyContainerSet;
            AvailableTiles.ListChanged += TilesListChanged;
            currentTile.IntValueChanged += PathSelectionChanged;
            // pathsToDrag is assigned after the Paths handlers are attached. A selection change
            // raised during this constructor would reach a null list.
            pathsToDrag = new List<PathViewModel>();

            // Allows the selections to reset when the user has successfully selected a layer / bank.
            foreach (var layerBankBaseViewModel in Layers.EntireLinearCollection)
            {
                layerBankBaseViewModel.LayerBankNoLongerSelected += OnResetSelection;
            }

            foreach (var layerBankBaseViewModel in Banks.EntireLinearCollection)
            {
                layerBankBaseViewModel.LayerBankNoLongerSelected += OnResetSelection;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Fired when the user selection controls should reset.
        /// </summary>
        public event EventHandler ResetSelections;

        /// <summary>
        /// Occurs when the bank copy container has been set.
        /// </summary>
        public event EventHandler BankContainerSet;
        #endregion

        #region Properties
        /// <summary>
        /// Provides access to system layer selection.
        /// </summary>
        public LedSwitchAssignerControlViewModel SystemLayersSelected
        {
            get { return systemLayersSelected; }

            set
            {
                systemLayersSelected = value;
                OnPropertyChanged("SystemLayersSelected");
            }
        }

        /// <summary>
        /// Provides user layer access for the device interface.
        /// </summary>
        public LedSwitchAssignerControlViewModel UserLayersSelected
        {
            get { return userLayersSelected; }

            set
            {
                userLayersSelected = value;
                OnPropertyChanged("UserLayersSelected");
            }
        }

        /// <summary>
        /// Provides access to the name of this collection.
        /// </summary>
        public SectionName SectionName
        {
            get { return sectionName; }

            set
            {
                sectionName = value;
                OnPropertyChanged("SectionName");
            }
        }

        /// <summary>
        /// Gets the name of the selected tile.
        /// </summary>
        public string CurrentSelectedTileName
        {
            get { return currentSelectedTileName; }

            private set
            {
                currentSelectedTileName = value;
                OnPropertyChanged("CurrentSelectedTileName");
            }
        }

        /// <summary>
        /// Provides access to the user selection of layers.
        /// </summary>
        public LayerBankCollectionViewModel Layers
        {
            get { return layers; }

            private set
            {
                layers = value;
                OnPropertyChanged("Layers");
            }
        }

        /// <summary>
        /// Provides access to the user selection of banks.
        /// </summary>
        public LayerBankCollectionViewModel Banks
        {
            get { return banks; }

            private set
            {
                banks = value;
                OnPropertyChanged("Banks");
            }
        }

        /// <summary>
        /// Provides access to the order of paths as selected by the user.
        /// </summary>
        public List<PathViewModel> PathsToDrag
        {
            get
            {
                // Sorted on every read, so the order follows PathRegular rather than the order of
                // selection, and callers get the live list.
                pathsToDrag.Sort(PathComparer);
                return pathsToDrag;
            }
        }

        /// <summary>
        /// Provides ordered access to the paths.
        /// </summary>
        public ObservableCollection<PathViewModel> Paths
        {
            get { return paths; }
            private set { paths = value; }
        }

        /// <summary>
        /// Provides access to the available tiles.
        /// </summary>
        public TileListViewModel AvailableTiles
        {
            get { return availableTiles; }
            private set { availableTiles = value; }
        }
        #endregion

        #region  Methods
        /// <summary>
        /// Loads the data in the model.
        /// </summary>
        public override void Load()
        {
            base.Load();

            var assignerScope = new AssignerScope
                                    {
                                        Index = 0,
                                        NamePrefix = SectionName + ".",
                                        Regular = 0,
                                        Regularity = AssignerRegularity.OutputPosition
                                    };

            if (SectionName == SectionName.Source)
            {
                // Only the source section exposes the system layers switch.
                assignerScope.BuildAssignerControl(SystemLayersSelected, "SystemLayers");
            }

            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                                                    {
                                                        { UserLayersSelected, "UserLayers" },
                                                        { currentTile, "CurrentTile" },
                                                        { AvailableTiles, "TileList"}
                                                    });

            assignerScope.BuildAssignerControl(bankCopyContainer, "PathDragDrop");

            if (SectionName == SectionName.Destination)
            {
                assignerScope.BuildAssignerControl(tileDeleteContainer, "Delete");
            }

            // Runs after the section's own controls are built, so child collections load with the
            // same scope object. LayerBankCollectionViewModel changes its Regularity while
            // loading.
            LoadAllScopedChildren(assignerScope);
        }

        /// <summary>
        /// Path comparer for reordering the paths:.
        /// </summary>
        /// <param name="left">The left path.</param>
        /// <param name="right">The right path.</param>
        /// <returns>
        /// The comparison result.
        /// </returns>
        private static int PathComparer(PathViewModel left, PathViewModel right)
        {
            // A null on either side is treated as equal.
            if (left == null || right == null)
            {
                return 0;
            }

            // Equal regulars return -1, which breaks the symmetry List.Sort expects. This is fine
            // only while each path appears once, and DirectoriesChecked keeps the list free of
            // duplicates.
            return left.PathRegular > right.PathRegular ? 1 : -1;
        }

        /// <summary>
        /// Called when a directory is checked.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event args.</param>
        private void DirectoriesChecked(object sender, EventArgs e)
        {
            var path = sender as PathViewModel;
            if (path == null)
            {
                return;
            }

            if (path.IsSelected)
            {
                // The contains checks keep each path in the list at most once, even when repeated
                // selection events arrive.
                if (!pathsToDrag.Contains(path))
                {
                    pathsToDrag.Add(path);
                }
            }
            else
            {
                if (pathsToDrag.Contains(path))
                {
                    pathsToDrag.Remove(path);
                }
            }
        }

        /// <summary>
        /// Called when tiles list changes.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event args.</param>
        private void TilesListChanged(object sender, EventArgs e)
        {
            UpdateCurrentSelectedTileName();
        }

        /// <summary>
        /// Called when the current path selection changes.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event args.</param>
        private void PathSelectionChanged(object sender, EventArgs e)
        {
            // Changing the current tile clears user selections before the displayed tile name is
            // refreshed.
            NotifyResetSelections();
            UpdateCurrentSelectedTileName();
        }

        /// <summary>
        /// Raised when the bank has been successfully selected.  This will Clear all user selections.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnResetSelection(object sender, EventArgs e)
        {
            NotifyResetSelections();
        }

        /// <summary>
        /// Updates the current tile name.
        /// </summary>
        private void UpdateCurrentSelectedTileName()
        {
            // An empty or missing tile list leaves the previous name in place.
            if (AvailableTiles == null || AvailableTiles.Tiles == null || AvailableTiles.Tiles.Count == 0)
            {
                return;
            }

            // Tiles are pairs of slot number and name, matched on the current tile's int value. If
            // no slot matches, the old name is kept.
            var selectedTile = AvailableTiles.Tiles.FirstOrDefault(tile => tile.Item1 == currentTile.IntValue);
            if (selectedTile != null)
            {
                CurrentSelectedTileName = selectedTile.Item2;
            }
        }

        /// <summary>
        /// Requests the structure set the current tile.
        /// </summary>
        /// <param name="tileNumber">The tiles regular slot position.</param>
        public void RequestSetCurrentTile(int tileNumber)
        {
            // This only requests the change. The name updates when IntValueChanged fires.
            currentTile.RequestSetValue(tileNumber);
        }

        /// <summary>
        /// Inserts the paths to the deployment.
        /// </summary>
        /// <param name="regularsList">Provides an ordered list of paths relative to the source bank.</param>
        /// <param name="destinationRegular">Provides the path of the destination.</param>
        public void InsertPathsAtDestination(List<int> regularsList, int destinationRegular)
        {
            if (bankCopyContainer != null)
            {
                // Sends the source path regulars in the caller's order along with the destination
                // regular. BankContainerSet fires once the container reports it has been set.
                bankCopyContainer.RequestSetBankContainer(new BankCopyContainer(regularsList, destinationRegular));
            }
        }

        /// <summary>
        /// Raised when the bank has been successfully placed.  This will cause the banks to be updated.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void BankCopyContainerSet(object sender, EventArgs e)
        {
            // Forwards the original sender rather than this instance.
            OnBankContainerSet(sender, e);
        }

        /// <summary>
        /// Deletes the layer with the given path.
        /// </summary>
        /// <param name="layerRegular">The layer regular.</param>
        public void DeleteLayer(int layerRegular)
        {
            if (tileDeleteContainer != null)
            {
                // A delete request holds three lists for layers, banks and paths. Exactly one list
                // is filled and the other two are left empty.
                tileDeleteContainer.RequestDelete(new TileDeleteContainer(new List<int> { layerRegular }, new List<int>(), new List<int>()));
            }
        }

        /// <summary>
        /// Deletes the bank with the given path.
        /// </summary>
        /// <param name="bankRegular">The bank regular.</param>
        public void DeleteBank(int bankRegular)
        {
            if (tileDeleteContainer != null)
            {
                tileDeleteContainer.RequestDelete(new TileDeleteContainer(new List<int>(), new List<int> { bankRegular }, new List<int>()));
            }
        }

        /// <summary>
        /// Deletes the paths with the given directory.
        /// </summary>
        /// <param name="pathRegulars">The path regulars to delete.</param>
        public void DeletePaths(List<int> pathRegulars)
        {
            if (tileDeleteContainer != null)
            {
                // pathRegulars is passed through without a copy or check, so an empty list still
                // sends a request.
                tileDeleteContainer.RequestDelete(new TileDeleteContainer(new List<int>(), new List<int>(), pathRegulars));
            }
        }                

        /// <summary>
        /// Raises the ResetSelections event.
        /// </summary>
        private void NotifyResetSelections()
        {
            OnResetSelections();
        }

        /// <summary>
        /// Raises the ResetSelections event.
        /// </summary>
        protected virtual void OnResetSelections()
        {
            // Copying to a local first stops a handler that unsubscribes mid-check from causing a
            // null call.
            var handler = ResetSelections;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }                
        }

        /// <summary>
        /// Raises the BankContainerSet event.
        /// </summary>
        protected virtual void OnBankContainerSet(object sender, EventArgs e)
        {
            var handler = BankContainerSet;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        #endregion
    }    
}
