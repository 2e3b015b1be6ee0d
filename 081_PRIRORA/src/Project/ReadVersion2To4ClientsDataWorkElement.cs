using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.ProjectLib;
using PRIRORA.UtilsLib;

namespace Project
{
    internal class ReadVersion2To4ClientsDataWorkElement : ReadClientsDataWorkElement
    {
        public ReadVersion2To4ClientsDataWorkElement (WorkElement parent, string description, List<ProxyClient> clients, ProjectMetadata projectMetadataLatest)
            : base (parent, description, clients, projectMetadataLatest)
        {}

        protected override void DoTheWork ()
        {
            this.ReadDataForClients ();
            this.DeleteLegacyDirectoryNames ();
        }

        protected override BinaryProjectItemData CreateItemData (string clientTagName, string dataDir, string itemName)
        {
            return new LoadableBinaryItemData (clientTagName, dataDir, itemName);
        }

        protected override string GetClientDirectoryName (ProxyClientDetails details)
        {
            uint networkIndex = !details.IsLocal ? details.NetworkIndex : 0;
            return String.Format ("{0}{1}", details.Type.ToString (), networkIndex);
        }

        private void DeleteLegacyDirectoryNames ()
        {
            try
            {
                foreach (var client in this.ProxyClients)
                {
                    string tagName = this.GetClientDirectoryName (client.Details);
                    string dir = Path.Combine (this.DataPath, tagName);
                    if (!Directory.Exists (dir))
                        continue;

                    urlInitialized.TraceEvent (TraceEventType.Information, 0, "Deleting {0} because proxy will save an new v5 dir name", dir);
                    Directory.Delete (dir, true);
                }
            }
            catch (Exception ex)
            {
                urlInitialized.TraceEvent (TraceEventType.Error, 0, "DeleteLegacyDirectoryNames threw {0}", ex);
            }
        }

        private bool IsClientDirectoryName (string dirName)
        {
            return this.ProxyClients.Any (client => this.GetClientDirectoryName (client.Details).Equals (dirName));
        }
    }
}
