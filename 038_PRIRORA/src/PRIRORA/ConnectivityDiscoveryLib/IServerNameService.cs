/*
 * WCF service contract a server exposes so clients can read its identity, model, software and
 * connection protocol versions, and whether to hide it from users, along with the keep-alive
 * operations inherited from IKeepAlive.
 */
using System;
using System.ServiceModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.ConnectivityDiscoveryLib
{
    [ServiceContract(Namespace = "http://PRIRORA.AssignerService")]
    public interface IServerNameService : IKeepAlive
    {
        [OperationContract]
        string GetName();

        [OperationContract]
        Model GetModel();

        [OperationContract]
        String GetControlSoftwareVersion();

        /// <summary>
        /// The protocol version comes back as two separate integers, major and minor, through two
        /// operations.
        /// </summary>
        [OperationContract]
        int GetConnectionProtcolMajorVersion();

        [OperationContract]
        int GetConnectionProtcolMinorVersion();

        [OperationContract]
        bool GetHideFromUser();
    }
}
