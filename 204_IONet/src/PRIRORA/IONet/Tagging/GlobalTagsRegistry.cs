using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IONet.Tagging
{
    /// <summary>
    /// The global tags of the network, in their order (the order clients show them in); a tag's
    /// name is unique among them, and each registered tag gets a uid of its own.
    /// </summary>
    public sealed class GlobalTagsRegistry
    {
        private readonly List<GlobalTag> tags = new List<GlobalTag>();
        private int lastUid;

        private IGeneratesGlobalTagUids uidGenerator;

        /// <summary>
        /// Has the uids of the tags registered from now on handed out by <paramref name="globalTagUidGenerator"/> (the
        /// audio server's, which keeps the last one across restarts).
        /// </summary>
        public void Initialise(IGeneratesGlobalTagUids globalTagUidGenerator)
        {
            lock (tags)
            {
                uidGenerator = globalTagUidGenerator;
            }
        }

        public event EventHandler<RegistrationEventArgs<GlobalTag>> TagRegistered;
        public event EventHandler<RegistrationEventArgs<GlobalTag>> TagDeregistered;
        public event EventHandler<RegistrationEventArgs<GlobalTag>> TagReordered;
        public event EventHandler TagsSorted;

        /// <summary>The tags in their order.</summary>
        public GlobalTag[] AllTags
        {
            get { lock (tags) { return tags.ToArray(); } }
        }

        /// <summary>The tag named <paramref name="name"/>, or null.</summary>
        public GlobalTag GetTag(string name)
        {
            lock (tags) { return tags.FirstOrDefault(tag => tag.Name == name); }
        }

        /// <summary>
        /// Adds a tag named <paramref name="name"/> after the others; null when the name is empty or
        /// a tag has it already.
        /// </summary>
        public GlobalTag RegisterTag(string name, bool isTopLevel)
        {
            GlobalTag tag;
            lock (tags)
            {
                if (string.IsNullOrEmpty(name) || tags.Any(existing => existing.Name == name)) { return null; }
                tag = new GlobalTag(uidGenerator != null ? uidGenerator.GenerateNext(new HashSet<int>(tags.Select(existing => existing.Uid))) : ++lastUid,
                                    name, isTopLevel);
                tags.Add(tag);
            }
            TagRegistered?.Invoke(this, new RegistrationEventArgs<GlobalTag>(tag));
            return tag;
        }

        /// <summary>Removes the tag named <paramref name="name"/>; false if there is none.</summary>
        public bool DeregisterTag(string name)
        {
            GlobalTag tag;
            lock (tags)
            {
                tag = tags.FirstOrDefault(existing => existing.Name == name);
                if (tag == null) { return false; }
                tags.Remove(tag);
            }
            TagDeregistered?.Invoke(this, new RegistrationEventArgs<GlobalTag>(tag));
            return true;
        }

        /// <summary>
        /// Moves the tag named <paramref name="name"/> to <paramref name="newIndex"/> (zero-based; a
        /// negative index counts back from the end, -1 being the last place); false if there is no
        /// such tag or place.
        /// </summary>
        public bool ReorderTag(string name, int newIndex)
        {
            GlobalTag tag;
            lock (tags)
            {
                tag = tags.FirstOrDefault(existing => existing.Name == name);
                var index = newIndex < 0 ? tags.Count + newIndex : newIndex;
                if (tag == null || index < 0 || index >= tags.Count) { return false; }
                tags.Remove(tag);
                tags.Insert(index, tag);
            }
            TagReordered?.Invoke(this, new RegistrationEventArgs<GlobalTag>(tag));
            return true;
        }

        /// <summary>
        /// Sorts the tags by name (ordinal, ignoring case). With <paramref name="topLevelOnly"/> the
        /// top-level tags are sorted among the places they hold and the others keep theirs, unless
        /// <paramref name="recursive"/>: then the others are sorted among their places too.
        /// </summary>
        public void SortTags(bool topLevelOnly, bool recursive)
        {
            lock (tags)
            {
                if (!topLevelOnly)
                {
                    tags.Sort((a, b) => StringComparer.OrdinalIgnoreCase.Compare(a.Name, b.Name));
                }
                else
                {
                    SortAmongTheirPlaces(tag => tag.IsTopLevel);
                    if (recursive) { SortAmongTheirPlaces(tag => !tag.IsTopLevel); }
                }
            }
            TagsSorted?.Invoke(this, EventArgs.Empty);
        }

        private void SortAmongTheirPlaces(Func<GlobalTag, bool> selected)
        {
            var places = Enumerable.Range(0, tags.Count).Where(index => selected(tags[index])).ToArray();
            var sorted = places.Select(index => tags[index]).OrderBy(tag => tag.Name, StringComparer.OrdinalIgnoreCase).ToArray();
            for (var i = 0; i < places.Length; i++) { tags[places[i]] = sorted[i]; }
        }
    }
}
