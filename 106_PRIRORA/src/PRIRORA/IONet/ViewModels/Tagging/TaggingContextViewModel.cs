using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PRIRORA.IONet;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.Remote.Tagging;
using PRIRORA.IONet.Tagging;
using PRIRORA.IONet.ViewModels;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.RemotingFramework;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.ViewModels.Tagging
{
    /// <summary>
    /// Shared tag context: mirrors the server's global tag list into MasterTagList and forwards tag
    /// edits to the tag factory service.
    /// </summary>
    public class TaggingContextViewModel : ViewModel
    {
        #region Constructor

        public TaggingContextViewModel()
        {
            InitializeCommands();
            // Service wiring waits until Imports reports ready; until then MasterTagList stays
            // empty.
            Imports.Instance.CallWhenReady(OnImportsReady);
        }

        private void OnImportsReady(Container container)
        {
            { // tagging service

                var taggingService = container.Get<NetQueryServiceCallback>();
                // Each dependency is optional; a missing one means its events are not subscribed
                // and Unbind skips it.
                if (taggingService != null)
                {
                    m_TaggingService = taggingService;

                    m_TaggingService.SubscriptionStateChanged += TaggingService_SubscriptionStateChanged;

                    m_TaggingService.TagCreated += TaggingService_TagCreated;
                    m_TaggingService.TagDestroyed += TaggingService_TagDestroyed;
                    m_TaggingService.TagsReordered += TaggingService_TagsReordered;
                }
            }

            { // metadata cache

                var cache = container.Get<GlobalTagsCache>();
                if (cache != null)
                {
                    m_MetaDataCache = cache;
                    m_MetaDataCache.Invalidated += MetadataCache_Invalidated;
                }
            }

            // The initial load only runs when a query service is registered. Otherwise the list is
            // filled later by subscription or tag events.
            if (container.Contains<INetQueryService>())
                RefreshMasterTagList();
        }

        #endregion Constructor

        #region Operations

        private void TaggingService_SubscriptionStateChanged(object sender, EventArgs e)
        {
            var service = (NetQueryServiceCallback) sender;

            // Refreshes only on becoming subscribed; losing the subscription leaves the current
            // list in place.
            if (!service.IsSubscribed)
                return;

            RefreshMasterTagList();
        }

        private void TaggingService_TagCreated(object sender, RegistrationEventArgs<GlobalTag> e)
        {
            // Create, destroy and reorder all trigger a full reload instead of a partial update,
            // so list order always follows the server.
            RefreshMasterTagList();
        }

        private void TaggingService_TagDestroyed(object sender, RegistrationEventArgs<GlobalTag> e)
        {
            RefreshMasterTagList();
        }

        private void TaggingService_TagsReordered(object sender, EventArgs e)
        {
            RefreshMasterTagList();
        }

        /// <summary>
        /// Detaches every handler attached in OnImportsReady so the services no longer keep this
        /// instance alive.
        /// </summary>
        private void Unbind()
        {
            if (m_TaggingService != null)
            {
                m_TaggingService.SubscriptionStateChanged -= TaggingService_SubscriptionStateChanged;

                m_TaggingService.TagCreated -= TaggingService_TagCreated;
                m_TaggingService.TagDestroyed -= TaggingService_TagDestroyed;
                m_TaggingService.TagsReordered -= TaggingService_TagsReordered;
            }

            if (m_MetaDataCache != null)
            {
                m_MetaDataCache.Invalidated -= MetadataCache_Invalidated;
            }
        }

        /// <summary>
        /// Creates a new <see cref="GlobalTag"/> at the server using the specified <paramref ref="name"/> as name and optionally at top-level.
        /// </summary>
        /// <param ref="name">The name of the new <see cref="GlobalTag"/>.</param>
        /// <param ref="isTopLevel">If true a <see cref="GlobalTag"/> will be created at top-level.</param>
        public Task CreateTagAsync(string name, bool isTopLevel)
        {
            // The returned task covers only the server call; MasterTagList is updated later, when
            // the TagCreated event arrives.
            return Imports.Instance.AccessServiceAsync<ITagFactoryService>(
                proxy => proxy.CreateGlobalTag(name, isTopLevel)
            );
        }

        /// <summary>
        /// Deletes the <see cref="GlobalTag"/> at the server with the specified <paramref ref="name"/>.
        /// </summary>
        /// <param ref="name">The name of the <see cref="GlobalTag"/> that should be deleted.</param>
        public Task DeleteTagAsync(string name)
        {
            return Imports.Instance.AccessServiceAsync<ITagFactoryService>(
                proxy => proxy.DeleteGlobalTag(name)
            );
        }

        /// <summary>
        /// Moves the <see cref="GlobalTag"/> which is identified by <paramref ref="name"/>
        /// to the specified <paramref ref="newIndex"/>.
        /// </summary>
        /// <param ref="name">The name that identifies the <see cref="GlobalTag"/></param>
        /// <param ref="newIndex">The new position to place the <see cref="GlobalTag"/>.</param>
        public Task MoveTagAsync(string name, int newIndex)
        {
            return Imports.Instance.AccessServiceAsync<ITagFactoryService>(
                proxy => proxy.MoveGlobalTag(name, newIndex)
            );
        }

        /// <summary>
        /// Asks the server to re-sort the tags.
        /// </summary>
        /// <param ref="orderTopLevelTags">If true, forces the server to re-sort the list of top-level <see cref="GlobalTag"/>s.</param>
        /// <param ref="orderGeneralLevelTags">If true, forces the server to re-sort the general list of <see cref="GlobalTag"/>s.</param>
        public Task SortTagsAsync(bool orderTopLevelTags, bool orderGeneralLevelTags)
        {
            return Imports.Instance.AccessServiceAsync<ITagFactoryService>(
                proxy => proxy.SortGlobalTags(orderTopLevelTags, orderGeneralLevelTags)
            );
        }

        /// <summary>
        /// Refreshes the <see cref="GlobalTag"/> and <see cref="GlobalTagReference"/> instances contained in the binding list <see cref="MasterTagList"/>.
        /// </summary>
        private void RefreshMasterTagList()
        {
            Imports.Instance.AccessService<INetQueryService>(service =>
            {
                // The list is built inside the service callback. Global tag references map to
                // cached instances and may be null when no instance is cached.
                var tagViewModels = (from tag in service.GetGlobalTags()
                                     select TagViewModel.FromTag(tag)).ToArray();

                // Sync is run through UpdateUI because the bound ObservableCollection must be
                // changed on the UI side.
                UpdateUI(() => TagViewModelExtensions.Sync(MasterTagList, tagViewModels), false);
            });
        }

        #endregion Operations

        #region UI

        private void ClearMasterTagList()
        {
            // An invalidated cache empties the list; it is refilled only by the next refresh
            // trigger.
            UpdateUI(() => m_MasterTagListBacking.Clear(), false);
        }

        private void InitializeCommands()
        {
            CreateTagCommand = new AttachedCommandBehavior.SimpleCommand {
                ExecuteDelegate = parameter => CreateTagAsync((string)parameter, false)
            };

            DeleteTagCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = parameter => DeleteTagAsync((string)parameter)
            };
        }

        private void MetadataCache_Invalidated(object sender, EventArgs e)
        {
            ClearMasterTagList();
        }

        #region Properties

        /// <summary>
        /// Read-only-property to bind the ui to the root view model collection.
        /// </summary>
        public ObservableCollection<TagViewModel> MasterTagList
        {
            get { return m_MasterTagListBacking; }
        }

        /// <summary>
        /// Read-only-property that returns a snapshot of a list of all tag names at the root level.
        /// </summary>
        public List<string> MasterTagListNames
        {
            get
            {
                // Returns a new list on each call, so callers can change it without affecting
                // MasterTagList.
                var names = new List<string>(m_MasterTagListBacking.Count);
                names.AddRange(m_MasterTagListBacking.Select(tag => tag.Value));

                return names;
            }
        }

        public ObservableCollection<TagViewModel> GetUserTags(int number)
        {
            // The dictionary is locked on every read. Once returned, the collection is shared and
            // not protected by this lock.
            lock (m_TaggingMenus)
            {
                ObservableCollection<TagViewModel> result;
                return m_TaggingMenus.TryGetValue(number, out result) ? result : null;
            }
        }

        /// <summary>
        /// Read/write-property to bind the ui to the root view model collection.
        /// </summary>
        public ICommand CreateTagCommand
        {
            get { return m_CreateTagCommandBacking; }
            private set { m_CreateTagCommandBacking = value; }
        }

        /// <summary>
        /// Read/write-property to bind the ui to the root view model collection.
        /// </summary>
        public ICommand DeleteTagCommand
        {
            get { return m_DeleteTagCommandBacking; }
            private set { m_DeleteTagCommandBacking = value; }
        }
        #endregion Properties

        #endregion UI


        #region Dispose

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Events are detached only on explicit disposal; base disposal always runs.
                if (disposing)
                    Unbind();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion Dispose

        #region Data members

        private NetQueryServiceCallback m_TaggingService;
        private GlobalTagsCache m_MetaDataCache;
        private readonly ObservableCollection<TagViewModel> m_MasterTagListBacking = new ObservableCollection<TagViewModel>();
          private readonly Dictionary<int, ObservableCollection<TagViewModel>> m_TaggingMenus = new Dictionary<int, ObservableCollection<TagViewModel>>();

        private ICommand m_CreateTagCommandBacking;

        private ICommand m_DeleteTagCommandBacking;

        #endregion Data members
    }
}
