namespace PRIRORA.ViewModel.LayerManager
{
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UIFramework;
    using PRIRORA.UIFramework.Assigner;
    using static PRIRORA.ViewModel.LayerManager.LayerManagerUtils;

    /// <summary>
    /// Pages the layer or bank tiles as a grid of layerCount by bankCount, with one collection per
    /// CollectionType and SectionName pair. The page count follows the family option, so Live
    /// family builds get 6 layers and others get 5.
    /// </summary>
    public class LayerBankCollectionViewModel : PagedObservableCollectionViewModel<LayerBankBaseViewModel>, ILoadsInAssignerScope
    {
        #region Fields
        /// <summary>
        /// Provides the number of layers.
        /// </summary>
        private static readonly int layerCount = Options.Options.IsLiveFamily ? 6 : 5;

        /// <summary>
        /// Provides the number of banks.
        /// </summary>
        private static readonly int bankCount = 5;

        /// <summary>
        /// Provides access to the layer copy command handles.
        /// </summary>
        private readonly LedBankCopyContainerAssignerControlViewModel bankCopyContainer;

        /// <summary>
        /// Provides the type of the collection.
        /// </summary>
        private CollectionType collectionType;

        /// <summary>
        /// Provides the name of this collection.
        /// </summary>
        private SectionName sectionName;

        /// <summary>
        /// Provides a collection of colour identification features.
        /// </summary>
        private List<LayerBankBaseViewModel> entireLinearCollection;

        /// <summary>
        /// Provides colour name access to attached hardware.
        /// </summary>
        private NameAndColourViewModel nameAndColour;
        #endregion

        #region Class constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="LayerBankCollectionViewModel" /> class.
        /// </summary>
        /// <param name="collectionType">The type of this collection.</param>
        /// <param name="sectionName">The name of this collection.</param>
        public LayerBankCollectionViewModel(CollectionType collectionType, SectionName sectionName)
            : base(
                  layerCount,
                  bankCount)
        {
            CollectionType = collectionType;
            NameAndColour = new NameAndColourViewModel(CollectionType);
            // Loaded straight away so name and colour controls exist before any scope load.
            // Destination collections load them again in LoadInScope.
            NameAndColour.Load();
            SectionName = sectionName;
            bankCopyContainer = new LedBankCopyContainerAssignerControlViewModel();

            // Flattened once at construction, so the list holds the same view model instances as
            // the pages. Later changes to Collection are not seen here.
            EntireLinearCollection = Collection.SelectMany(page => page).ToList();

            // Child order sets the order in which the base container visits children, with name
            // and colour first, then the pages, then the copy handle.
            AddChildren(NameAndColour);
            AddChildren(Collection);
            AddChildren(bankCopyContainer);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Provides collection wide access to layers and banks.
        /// </summary>
        public List<LayerBankBaseViewModel> EntireLinearCollection
        {
            get { return entireLinearCollection; }
            private set { entireLinearCollection = value; }
        }

        /// <summary>
        /// Provides the type of the collection.
        /// </summary>
        public CollectionType CollectionType
        {
            get { return collectionType; }

            private set
            {
                collectionType = value;
                OnPropertyChanged("CollectionType");
            }
        }

        /// <summary>
        /// Provides the name feature of the underlying model.
        /// </summary>
        public NameAndColourViewModel NameAndColour
        {
            get { return nameAndColour; }
            private set { nameAndColour = value; }
        }

        /// <summary>
        /// Provides access to the name of this collection.
        /// </summary>
        public SectionName SectionName
        {
            get { return sectionName; }

            private set
            {
                sectionName = value;
                OnPropertyChanged("SectionName");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Requests that all child instances load within the scope of the parent data model.
        /// </summary>
        /// <param name="assignerScope">Provides the relative position of the assigner points of this instance.</param>
        public void LoadInScope(AssignerScope assignerScope)
        {
            switch (CollectionType)
            {
                case CollectionType.Layer:
                    // The drag and drop copy handle is built at output position regularity, before
                    // the regularity is switched to the collection type for the tiles below.
                    assignerScope.Regularity = AssignerRegularity.OutputPosition;
                    bankCopyContainer.BuildAssignerControl(assignerScope, "LayerDragDrop");
                    break;

                case CollectionType.Bank:
                    assignerScope.Regularity = AssignerRegularity.OutputPosition;
                    bankCopyContainer.BuildAssignerControl(assignerScope, "BankDragDrop");
                    break;
            }

            // The indexer throws KeyNotFoundException if a CollectionType is added without a
            // matching entry in CollectionRegularityByType.
            assignerScope.Regularity = CollectionRegularityByType[CollectionType];
            // Loads every layer or bank in flattened order, so each tile's position in
            // EntireLinearCollection sets its assigner position.
            assignerScope.Load(EntireLinearCollection);

            // Only the destination side reloads names and colours after scope loading.
            if (sectionName == LayerManagerUtils.SectionName.Destination)
            {
                NameAndColour.Load();
            }
        }

        /// <summary>
        /// Uses the bank copy container to request a bank copy.
        /// </summary>
        /// <param name="bankRegular">The bank path to copy from.</param>
        /// <param name="destinationRegular">The bank regular to copy to.</param>
        public void SetBank(int bankRegular, int destinationRegular)
        {
            // The container is assigned in the constructor, so this check is only defensive. The
            // request always carries a single source bank.
            if (bankCopyContainer != null)
            {
                bankCopyContainer.RequestSetBankContainer(new BankCopyContainer(new List<int> { bankRegular }, destinationRegular));
            }
        }
        #endregion
    }
}
