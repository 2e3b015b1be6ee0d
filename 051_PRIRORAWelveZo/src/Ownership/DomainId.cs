using System;


using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.WelveZo.Ownership
{
    /// <summary>
    ///     Enumerates the domains defined by the protocol.
    /// </summary>
    [VersionOneFeature]
    public enum DomainId : UInt32
    {
        /// <summary>
        ///     The device domain, which defines parameters pertaining to the device itself.
        /// </summary>
        Device = 0,

        /// <summary>
        ///     Anlogue input channel domain.
        /// </summary>
        [Indexed]
        AnalogueInputChannel = 1,

        /// <summary>
        ///     General Purpose Output domain.
        /// </summary>
        [Indexed]
        Gpo = 2,

        /// <summary>
        ///     Digital input channel domain.
        /// </summary>
        [Indexed]
        DigitalInputChannel = 3
    }
}
