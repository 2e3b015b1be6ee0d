using System;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Marks a ChannelModes entry that makes use of top speakers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HasTopSpeakersAttribute : Attribute
    {
        /// <summary>
        /// The default of true lets the attribute be written bare. An explicit false counts as not
        /// using top speakers.
        /// </summary>
        public HasTopSpeakersAttribute(bool hasTopSpeakers = true)
        {
            this.HasTopSpeakers = hasTopSpeakers;
        }

        public bool HasTopSpeakers { get; }
    }
}
