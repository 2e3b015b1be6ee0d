using System.Collections.Generic;
using PRIRORA.ProjectLib;

namespace Project
{
    internal class ReadVersion5ClientsDataWorkElement : ReadClientsDataWorkElement
    {
        public ReadVersion5ClientsDataWorkElement (WorkElement parent, string description, List<ProxyClient> clients, ProjectMetadata projectMetadataLatest)
            : base (parent, description, clients, projectMetadataLatest)
        {}

        protected override void DoTheWork ()
        {
            this.ReadDataForClients ();
        }

        protected override BinaryProjectItemData CreateItemData (string clientTagName, string dataDir, string itemName)
        {
            return new LoadableBinaryItemData (clientTagName, dataDir, itemName);
        }

        protected override string GetClientDirectoryName (ProxyClientDetails details)
        {
            return details.TagName;
        }
    }
}
