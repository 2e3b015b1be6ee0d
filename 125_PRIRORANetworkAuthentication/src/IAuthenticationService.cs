using System.ServiceModel;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.NetworkAuthentication
{
    /// <summary>
    /// The server's authentication service: a client states its address and kind, subscribes, gives a password
    /// where one is needed, and once let in gets the key and connection index it shows to the server's other
    /// services. Component types travel as NetworkComponentType names.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IAuthenticationServiceCallback))]
    public interface IAuthenticationService : IDuplexKeepAlive
    {
        [OperationContract]
        int AuthenticationVersion();

        [OperationContract]
        void Subscribe(string ipAddress, string componentType);

        [OperationContract]
        void SubscribeWithSessionId(string ipAddress, string componentType, int sessionId);

        [OperationContract]
        void Unsubscribe(string ipAddress, string componentType);

        [OperationContract]
        bool CheckKeyValidity(string ipAddress, string componentType, int key);

        [OperationContract]
        bool IsPasswordRequired(string ipAddress, string componentType);

        [OperationContract]
        int? GetKeyForIpAddress(string ipAddress, string componentType);

        [OperationContract]
        int? GetKeyForIpAddressWithPassword(string ipAddress, string componentType, string password);

        [OperationContract]
        bool CheckPasswordValidity(string ipAddress, string componentType, string password);

        [OperationContract]
        bool AreRemoteConnectionsAllowed(string ipAddress, string componentType);

        [OperationContract]
        int? GetConnectionIndex(string ipAddress, string componentType);

        [OperationContract]
        bool CheckWeAreKnownAbout(string ipAddress, string componentType);
    }

    /// <summary>The server's calls to a subscribed client.</summary>
    [ServiceContract]
    public interface IAuthenticationServiceCallback : IKeepAlive
    {
        [OperationContract]
        int AuthenticationCallbackVersion();

        /// <summary>The server asks the client to disconnect from it; the server does not wait for it.</summary>
        [OperationContract(IsOneWay = true)]
        void PleaseDisconnect(string ipAddress, string networkComponentType);

        [OperationContract]
        string CheckStatus(string ipAddress, string networkComponentType);
    }
}
