/*
 * Wraps a tag for display and keeps one shared instance per global tag name in a static dictionary
 * that is always accessed under a lock. FromTag chooses its path by runtime type. A GlobalTag is
 * created once and then reused from the cache, and a GlobalTagReference is resolved by name
 * against that cache only. Any other tag gets a new instance on each call. Once the imports are
 * ready, cache invalidation empties the dictionary and a destroyed tag removes its own entry, so
 * later calls build fresh instances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.Remote.Tagging;
using PRIRORA.IONet.Tagging;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.ViewModels.Tagging
{
    public class TagViewModel : ViewModel, ITagOrDummyTagViewModel
    {
        #region Constructor

        /// <summary>
        /// Runs once for the type; the subscriptions are deferred until the imports are ready and
        /// nothing here removes them.
        /// </summary>
        static TagViewModel()
        {
            Imports.Instance.CallWhenReady(container =>
            {
                container.Get<GlobalTagsCache>().Invalidated += TagViewModel_Invalidated;
                container.Get<NetQueryServiceCallback>().TagDestroyed += TaggingService_TagDestroyed;
            });
        }

        private TagViewModel(ITag tag)
        {
            m_TagBacking = tag;
        }

        private static void TagViewModel_Invalidated(object sender, EventArgs e)
        {
            // Locked like every other access to the dictionary, so clearing cannot interleave with
            // a lookup or insert; afterwards FromGlobalTag builds new instances.
            lock (s_VmByGlobalTagName)
                s_VmByGlobalTagName.Clear();
        }

        private static void TaggingService_TagDestroyed(object sender, RegistrationEventArgs<GlobalTag> e)
        {
            var globalTagName = e.Item.Name;

            // Removing a name that is not cached has no effect.
            lock (s_VmByGlobalTagName)
                s_VmByGlobalTagName.Remove(globalTagName);
        }

        #endregion Constructor



        #region Factory Methods

        internal static TagViewModel FromTag(ITag tag)
        {
            var globalTag = tag as GlobalTag;
            if (globalTag != null)
                return FromGlobalTag(globalTag);

            var tagReference = tag as GlobalTagReference;
            // A reference resolves only to an instance already cached for that name and never
            // creates one, so a name not yet seen as a GlobalTag yields the default result.
            if (tagReference != null)
                return FromGlobalTagName(tagReference.Name);

            // Not cached, so two calls for the same tag give two distinct instances.
            return new TagViewModel(tag);
        }

        #region GlobalTag

        private static TagViewModel FromGlobalTagName(string globalTagName)
        {
            lock (s_VmByGlobalTagName)
                return s_VmByGlobalTagName.TryGetValueOrDefault(globalTagName);
        }

        private static TagViewModel FromGlobalTag(GlobalTag globalTag)
        {
            var globalTagName = globalTag.Name;

            lock (s_VmByGlobalTagName)
            {
                TagViewModel vmCached;
                // Lookup and insert happen under one lock, so concurrent callers for the same name
                // get the same instance.
                if (!s_VmByGlobalTagName.TryGetValue(globalTagName, out vmCached))
                    s_VmByGlobalTagName[globalTagName] = vmCached = new TagViewModel(globalTag);

                return vmCached;
            }
        }

        #endregion GlobalTag

        #endregion Factory Methods



        #region Properties

        /// <summary>
        /// Read-only-property exposing the name of this <see cref="Tag"/>.
        /// </summary>
        public string Value {
            get { return m_TagBacking.Name; }
        }

        /// <summary>
        /// Read-only-property exposing whether this <see cref="PRIRORA.IONet.Tagging.Tag"/> was defined at top level.
        /// </summary>
        public bool IsTopLevel
        {
            get
            {
                var globalTag = m_TagBacking as GlobalTag;
                return globalTag != null && globalTag.IsTopLevel;
            }
        }

        /// <summary>
        /// Read-only-property exposing the unique ID of this <see cref="PRIRORA.IONet.Tagging.Tag"/>.
        /// </summary>
        public int Uid
        {
            get {
                var globalTag = m_TagBacking as GlobalTag;
                // -1 marks every tag that is not a GlobalTag, so such tags cannot be told apart by
                // Uid.
                return globalTag != null ? globalTag.Uid : -1;
            }
        }

        #endregion Properties

        /// <summary>
        /// Returns the Uid for Debug usage
        /// </summary>
        /// <returns>The Uid of this instance</returns>
        public override string ToString()
        {
            return "TagViewModel[UID: " + Uid.ToString() + "Value: " + Value + "]";
        }

        #region Data members

        private static readonly Dictionary<string, TagViewModel> s_VmByGlobalTagName = new Dictionary<string, TagViewModel>();
        private readonly ITag m_TagBacking;

        #endregion Data members
    }
}
