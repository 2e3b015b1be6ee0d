using System.Collections.Generic;

namespace PRIRORA.IONet.Parameters
{
    /// <summary>
    /// The controllers and monitors that something (e.g. a DSP dest of the console, 039) offers to
    /// the network parameters it is routed to, one set for each of its slaves (legs), by index.
    /// </summary>
    public interface IProvidesParameterControl
    {
        /// <summary>The controllers and monitors of slave <paramref name="index"/>, or null if there is no such slave.</summary>
        IEnumerable<IMapsToParameter> GetControllersAndMonitors(int index);

        /// <summary>The controllers and monitors of every slave, by slave index.</summary>
        IEnumerable<KeyValuePair<int, IEnumerable<IMapsToParameter>>> AllControllersAndMonitors { get; }
    }
}
