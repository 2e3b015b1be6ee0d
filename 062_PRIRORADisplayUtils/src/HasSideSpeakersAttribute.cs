using System;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Marks a ChannelModes entry that makes use of side speakers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HasSideSpeakersAttribute : Attribute
    {
        /// <summary>
        /// The default of true lets the attribute be written bare. An explicit false counts as not
        /// using side speakers.
        /// </summary>
        public HasSideSpeakersAttribute(bool hasSideSpeakers = true)
        {
            this.HasSideSpeakers = hasSideSpeakers;
        }

        public bool HasSideSpeakers { get; }
    }
}
