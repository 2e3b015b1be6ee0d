/*
 * Export and import of configuration, each taking a set of client data types and a file name.
 */
using PRIRORA.NetworkTypes;
using System.Collections.Generic;
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig.OfflineConfig
{
    public interface IHandlesOfflineConfigRequests
    {
        void DoOfflineConfigExport(IEnumerable<ClientDataType> types, string fileName);
        void DoOfflineConfigImport(IEnumerable<ClientDataType> types, string fileName);
    }
}
