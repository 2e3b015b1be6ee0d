/*
 * Holds the server's global tags in a list loaded from GetGlobalTags and updated by tag created
 * and destroyed callbacks, with a ReaderWriterLockSlim around every access. Tags hands out a copy,
 * while CreateLookup gives other caches a lookup that shares the live list and lock, so it sees
 * later changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.IONet.Tagging;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.Remote.Tagging
{
    public sealed class GlobalTagsCache : ServerDataCache<INetQueryService>
    {
        #region Construction and destruction

        public GlobalTagsCache(
            IAccessesService<INetQueryService> netQueryServiceAccessor,
            NetQueryServiceCallback netQueryServiceCallback)
            : base(netQueryServiceAccessor, netQueryServiceCallback)
        {
            netQueryServiceCallback.TagCreated += HandleTagCreated;
            netQueryServiceCallback.TagDestroyed += HandleTagDestroyed;

            SyncCacheWithService();
        }

        #endregion

        public GlobalTag[] Tags
        {
            get
            {
                using (tagsLock.Read())
                    return tags.ToArray();
            }
        }

        internal ILooksUpGlobalTags CreateLookup()
        {
            // Passes the field instances, not copies, so every lookup reads the current list.
            return new GlobalTagsLookup(tags, tagsLock);
        }

        private class GlobalTagsLookup : ILooksUpGlobalTags
        {
            private readonly IList<GlobalTag> lookupTags;

            private readonly ReaderWriterLockSlim lookupLock;

            public GlobalTagsLookup(IList<GlobalTag> tags, ReaderWriterLockSlim tagsLock)
            {
                lookupTags = tags;
                lookupLock = tagsLock;
            }

            GlobalTag ILooksUpGlobalTags.GetByUid(int uid)
            {
                using (lookupLock.Read())
                    return lookupTags.FirstOrDefault(tag => tag.Uid == uid);
            }
        }

        protected override sealed void SyncCacheWithService()
        {
            // The write lock is held through the remote call; a null or empty result leaves the
            // list empty.
            using (tagsLock.Write(null))
            {
                tags.Clear();
                GlobalTag[] globalTags = ServiceAccessor.AccessService(queryInterface => queryInterface.GetGlobalTags());
                if (globalTags != null && globalTags.Length > 0)
                {
                    tags.AddRange(globalTags);
                }
            }
        }

        protected override void InvalidateCachedData()
        {
            try
            {
                using (tagsLock.Write(null))
                {
                    tags.Clear();
                }
            }
            finally
            {
                base.InvalidateCachedData();
            }
        }

        private void HandleTagCreated(object sender, RegistrationEventArgs<GlobalTag> e)
        {
            using (tagsLock.Write(null))
            {
                // No duplicate check, so a tag reported as created twice is stored twice.
                tags.Add(e.Item);
            }
        }

        private void HandleTagDestroyed(object sender, RegistrationEventArgs<GlobalTag> e)
        {
            using (tagsLock.Write(null))
            {
                // List.Remove drops the first equal tag and does nothing when none matches.
                tags.Remove(e.Item);
            }
        }

        private readonly ReaderWriterLockSlim tagsLock = new ReaderWriterLockSlim();
        private readonly List<GlobalTag> tags = new List<GlobalTag>();
    }
}
