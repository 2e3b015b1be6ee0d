namespace PRIRORA.IONet
{
    /// <summary>
    /// Something on the I/O network (a domain) that carries tags and belongs to layers of control.
    /// </summary>
    public abstract class NetEntity
    {
        private volatile Tagging.ITag[] tags = new Tagging.ITag[0];

        /// <summary>The entity's tags: plain tags and references to global tags.</summary>
        public Tagging.ITag[] Tags => tags;

        public Layers Layers { get; set; }

        /// <summary>Puts <paramref name="newTags"/> in place of the entity's tags.</summary>
        public void ReplaceTags(Tagging.ITag[] newTags)
        {
            tags = newTags;
        }
    }
}
