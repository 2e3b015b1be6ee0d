using System.ServiceModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.DraneNo.IODevice.Remote
{
    /// <summary>
    /// Service through which clients query the server's Dante devices (by name, host and classification),
    /// and build, re-rate and destroy offline ones. Implemented by DanteDeviceQueryService.
    /// </summary>
    [ServiceContract(Namespace = "http://PRIRORA.DanteDeviceQueryService", Name = "DanteDeviceQueryService")]
    public interface IDanteDeviceQueryService : IKeepAlive
    {
        [OperationContract]
        string[] GetSupportedClassificationNames();

        [OperationContract]
        DanteDeviceInfo BuildDevice(string deviceName, string classificationName);

        [OperationContract]
        void DestroyOfflineDevice(string deviceName);

        [OperationContract]
        void SetOfflineDeviceSampleRate(string deviceName, SampleRate sampleRate);

        [OperationContract]
        DanteDeviceInfo[] GetDevices(string hostName, bool onlineOnly);

        [OperationContract]
        DanteDeviceInfo GetInfoForDevice(string deviceName);

        [OperationContract]
        DanteParameterInfo[] GetParametersForDevice(string deviceName);

        [OperationContract]
        DanteIoInfo[] GetIoForDevice(string deviceName);

        [OperationContract]
        DanteParameterInfo[] GetParametersForIo(string deviceName, string ioName, bool ioIsInput, uint ioNumber);
    }
}
