/*
 * Exposes a Client, a flag for its availability, and a ClientAvailable event.
 */
using System;

namespace PRIRORA.DanteDotNet.ConMon
{
    public interface IProvidesConMonClient
    {
        Client Client { get; }

        event EventHandler ClientAvailable;

        bool ClientIsAvailable { get; }
    }
}
