using System;
using System.ServiceModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.OfflineConfig.Network.Data;

namespace PRIRORA.OfflineConfig.Network
{
    /// <summary>
    /// The offline configuration service: a client holding one type of configuration data subscribes, and is then
    /// asked through its callback to export or import that data.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IOfflineConfigServiceCallback))]
    public interface IOfflineConfigService : IDuplexKeepAlive
    {
        [OperationContract]
        void Subscribe(Guid clientId, ClientDataType clientDataType, NetworkInfo netInfo);
    }

    /// <summary>What the service asks of a subscribed client.</summary>
    [ServiceContract]
    public interface IOfflineConfigServiceCallback : IKeepAlive
    {
        [OperationContract]
        Memento Export();

        /// <summary>False when the client could not take the data.</summary>
        [OperationContract]
        bool Import(Memento memento);

        /// <summary>The extension, without a dot, of the files holding this client's data.</summary>
        [OperationContract]
        string GetFileExtension();

        [OperationContract]
        string GetName();
    }
}
