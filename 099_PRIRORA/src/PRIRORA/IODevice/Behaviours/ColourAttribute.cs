namespace PRIRORA.IODevice.Behaviours
{
    using NetworkTypes;
    using Parameter;
    using UtilsLib;
    using System;

    /// <summary>
    /// Provides an initial value for an adjustable parameter ranging over <see cref="NetworkTypes.LedColourType"/>.
    /// </summary>
    /// <example>[Default(LedColourType.Red)] public DeviceParameter&lt;LedColourType&gt; Colour { get; }</example>
    public class ColourAttribute : Attribute
    {
        private readonly LedColourType m_ledColour;

        /// <summary>
        /// The colour is fixed at construction and exposed read-only.
        /// </summary>
        public ColourAttribute(LedColourType ledColour)
        {
            m_ledColour = ledColour;
        }

        public LedColourType LedColour { get { return m_ledColour; } }
    }
}
