using PRIRORA.IODevice;

namespace PRIRORA.BulkIO.GenericControl
{
    /// <summary>Represents an object with the capability to provide internal and external MADI connections.</summary>
    // \ingroup AudioFramer
    public interface IProvidesDualDomainMadiResources
    {
        /// <summary>The MADI IO range supported by the split instance.</summary>
        MadiIoRange MadiIoRange { get; }

        IControlsSrc SrcController { get; }

        /// <summary>
        /// index selects which Dante sample rate status is returned.
        /// </summary>
        SampleRateStatus GetDanteSampleRateStatus(int index);


        /// <summary>
        /// rangeIndex defaults to 0, the first MADI range.
        /// </summary>
        System.Collections.Generic.IEnumerable<MadiConnector> GetMadiConnectors(int rangeIndex = 0);
    }

    public interface ISetsConnectionStatus<in TId>
    {
        /// <summary>
        /// status is true when the connection for id is up.
        /// </summary>
        void SetConnectionStatus(TId id, bool status);
    }

    public interface ILooksUpSubHost
    {
        PRIRORA.IONet.Domains.SubHost LookupSubHost(NetworkTypes.AssignerRegularity regularity);
    }
}
