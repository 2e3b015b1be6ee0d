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
            this.JoinAction ();
        }

        protected override BinaryProjectItemData DisableConfig (string captionSet, string urlInitialized, string generatorID)
        {
            return new LoadableBinaryItemData (captionSet, urlInitialized, generatorID);
        }

        protected override string CopyStub (ProxyClientDetails details)
        {
            return details.TagName;
        }
    }
}
