/*
 * Holds a project item together with the type of request made for it; ToString renders the pair as
 * "name:type".
 */
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;

namespace Project
{
    internal class ItemRequest
    {
        private IProjectItem requestedItem;
        private RequestType itemRequestType;

        public ItemRequest()
        {
        }
        public IProjectItem RequestedItem
        {
            get
            {
                return requestedItem;
            }
            set
            {
                requestedItem = value;
            }
        }
        public RequestType ItemRequestType
        {
            get
            {
                return itemRequestType;
            }
            set
            {
                itemRequestType = value;
            }
        }
        public override string ToString()
        {
            // RequestedItem must be set first; calling Name() on a null item throws
            // NullReferenceException.
            return RequestedItem.Name() + ":" + ItemRequestType.ToString();
        }
    }
}
