/*
 * Declares two read-only contracts. The first is a dual-domain device with a name, a TDM port
 * number, and separate input and output channel configurations. The second is a pair of TDM and
 * Dante communications protocols.
 */
using PRIRORA.BulkIO;
using PRIRORA.IONet;
using PRIRORA.DraneNo;

namespace PRIRORA.DualDomainRouting
{
    public interface ISpecifiesDualDomainDevice
    {
        string DeviceName { get; }

        int TdmPortNumber { get; }

        ISpecifiesDualDomainChannelsConfiguration DualDomainChannelsInputConfiguration { get; }

        ISpecifiesDualDomainChannelsConfiguration DualDomainChannelsOutputConfiguration { get; }
    }

    public interface ISpecifiesDualDomainProtocols
    {
        TdmCommunicationsProtocol TdmProtocol { get; }

        DanteCommunicationsProtocol DanteProtocol { get; }
    }
}
