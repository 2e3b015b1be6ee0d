using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IONet
{
    /// <summary>Something that is active or not (e.g. a parameter the device currently uses).</summary>
    public interface IHasActivityState
    {
        bool IsActive { get; }
        event EventHandler IsActiveChanged;
    }

    /// <summary>Something that may be enabled or disabled.</summary>
    public interface IHasEnabledState
    {
        bool IsEnabled { get; }
        event EventHandler IsEnabledChanged;
    }

    /// <summary>Something shown with a status colour.</summary>
    public interface IHasColour
    {
        LedColourType Colour { get; }
    }

    /// <summary>
    /// Which values received from a device a parameter takes on.
    /// </summary>
    public enum PropagationPolicy
    {
        /// <summary>Every received value.</summary>
        PropagateAlways,
        /// <summary>Only a received value that matches the value set here.</summary>
        PropagateOnlyAlreadySetValue,
        /// <summary>The parameter cannot be changed here; received values are taken.</summary>
        ReadOnly,
    }
}
