using System.ServiceModel;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IONet.Remote.Logicals
{
    /// <summary>
    /// Expose functionality to access NetQueryService for finding the server's logical devices.
    /// </summary>
    [ServiceContract]
    public interface IQueriesLogicals
    {
        [OperationContract]
        int QueriesLogicalsVersion();

        /// <summary>
        /// The addresses of the logical devices of <paramref name="ioStyle"/> (None: any) that
        /// carry <paramref name="tags"/> (null: those carrying no global tag); with
        /// <paramref name="inverse"/> the other logical devices.
        /// </summary>
        [OperationContract]
        Address[] GetLogicals(string[] tags, bool inverse, IoStyle ioStyle);
    }
}
