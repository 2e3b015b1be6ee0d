using System;
using System.Linq;

namespace PRIRORA.IONet
{
    /// <summary>
    /// Something on the I/O network (a domain) that carries tags and belongs to layers of control.
    /// </summary>
    public abstract class NetEntity
    {
        private volatile Tagging.ITag[] tags = new Tagging.ITag[0];
        private Layers layers;

        /// <summary>The entity's tags: plain tags and references to global tags.</summary>
        public Tagging.ITag[] Tags => tags;

        public Layers Layers
        {
            get { return layers; }
            set
            {
                if (layers == value) { return; }
                layers = value;
                LayersChanged?.Invoke(this, new LayersEventArgs<Address>(EntityAddress, value));
            }
        }

        /// <summary>Raised when the entity's tags change.</summary>
        public event EventHandler<Tagging.TagsEventArgs<Address>> TagsChanged;

        /// <summary>Raised when the entity's layers change.</summary>
        public event EventHandler<LayersEventArgs<Address>> LayersChanged;

        /// <summary>The address the entity's change events name (a domain's address).</summary>
        protected virtual Address EntityAddress => null;

        /// <summary>Puts <paramref name="newTags"/> in place of the entity's tags.</summary>
        public void ReplaceTags(Tagging.ITag[] newTags)
        {
            tags = newTags;
            TagsChanged?.Invoke(this, new Tagging.TagsEventArgs<Address>(EntityAddress, newTags));
        }

        /// <summary>
        /// Gives the entity <paramref name="newTags"/>, each in place of its tag of the same name or
        /// after the others (a global tag is carried as a reference to it); false if that changes
        /// nothing.
        /// </summary>
        public bool SetOrAddTags(params Tagging.ITag[] newTags)
        {
            var current = (tags ?? new Tagging.ITag[0]).ToList();
            var changed = false;
            foreach (var newTag in newTags)
            {
                var tag = newTag is Tagging.GlobalTag globalTag ? new Tagging.GlobalTagReference(globalTag) : newTag;
                var index = current.FindIndex(existing => existing.Name == tag.Name);
                if (index >= 0 && SameTag(current[index], tag)) { continue; }
                if (index >= 0) { current[index] = tag; } else { current.Add(tag); }
                changed = true;
            }
            if (changed) { ReplaceTags(current.ToArray()); }
            return changed;
        }

        /// <summary>Takes off the entity's tags with those names; false if it carries none of them.</summary>
        public bool RemoveTags(params string[] names)
        {
            var current = tags ?? new Tagging.ITag[0];
            var kept = current.Where(tag => !names.Contains(tag.Name)).ToArray();
            if (kept.Length == current.Length) { return false; }
            ReplaceTags(kept);
            return true;
        }

        /// <summary>Whether the entity carries a tag of each of the names.</summary>
        public bool HasTags(params string[] names)
        {
            var current = tags ?? new Tagging.ITag[0];
            return names.All(name => current.Any(tag => tag.Name == name));
        }

        /// <summary>Whether the entity carries a tag of each of the names.</summary>
        public bool HasTags(System.Collections.Generic.IEnumerable<string> names) => HasTags(names.ToArray());

        private static bool SameTag(Tagging.ITag a, Tagging.ITag b) =>
            a is Tagging.GlobalTagReference referenceA && b is Tagging.GlobalTagReference referenceB
                ? referenceA.Uid == referenceB.Uid
                : a.GetType() == b.GetType();
    }
}
