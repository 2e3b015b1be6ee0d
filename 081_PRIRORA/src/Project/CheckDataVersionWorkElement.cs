using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.UtilsLib;

namespace Project
{
    /// <summary>
    /// Restores data of type clientType from ramDrive for client ClientTagName by overwriting client directory on disk
    ///  and sending PasteFileSystemDataWorkRequest.
    ///  NOTE: only works with V4 and above restore sets!
    /// </summary>
    internal class CheckDataVersionWorkElement : ProxyClientWorkElement
    {
        private readonly ClientWorkElement checkDataVersionWorkElement;

        private readonly FilterClientDataByTypeCommand curNode;

        public CheckDataVersionWorkElement(WorkElement jobID, string workPath, ProxyClient client, FilterClientDataByTypeCommand cur)
            : base(jobID, workPath, client)
        {
            this.checkDataVersionWorkElement
                = new ClientWorkElement(this, client, new CheckDataVersionWorkRequest(client.Details.TagName));
            this.curNode = cur;
        }

        protected override void DoTheWork()
        {
            foreach (var statusData in this.GetItemStatuses().Where(notMetadata=>
                notMetadata.ItemType != ProjectItemType.File))
            {
                var item = this.curNode.Execute(this.InputData.OfType<BinaryProjectItemData>(), statusData).
                    FirstOrDefault();
                if (item != null)
                {
                    this.checkDataVersionWorkElement.InputData.Add(new BinaryProjectItemData()
                    {
                        ClientTagName = this.checkDataVersionWorkElement.Proxy.Details.TagName
                        ,
                        Data = ClientDataHeader.ExtractDataheader(item.Data)
                        ,
                        ItemName = item.ItemName
                        ,
                        ItemFileName = item.ItemFileName
                    });
                }
            }
            this.checkDataVersionWorkElement.Run();
        }


    }
}
