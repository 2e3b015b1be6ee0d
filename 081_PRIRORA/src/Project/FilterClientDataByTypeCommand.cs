using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;

namespace Project 
{
    abstract class FilterClientDataByTypeCommand
    {
        private ProxyClientDetails proxyDetails;

        protected abstract bool NameAndMachineNameMatch(BinaryProjectItemData val, string itemName);

        protected FilterClientDataByTypeCommand() : base()
        {
        }

        protected ProxyClientDetails ProxyDetails
        {
            get { return proxyDetails; }
            set { proxyDetails = value; }
        }

        /// <summary> Selects the items matching this filter; for showfiles, appends the related items in natural order. </summary>
        /// <param name="dataList"> The candidate client data. </param>
        /// <param name="itemStatusData"> The status data of the item to match. </param>
        /// <returns> The matching items. </returns>
        public IEnumerable<BinaryProjectItemData> Execute(IEnumerable<BinaryProjectItemData> dataList, ProjectItemStatusData itemStatusData)
        {
            // The direct matches come first, in the order they appear in the input.
            var rtnVal = dataList.Where(val => NameAndMachineNameMatch(val, itemStatusData.ItemName)).ToList();

            if (itemStatusData.ItemType == ProjectItemType.PackageData)
            {
                // Indexed children share the parent's name as a prefix. For "Show#", "Show#1" and
                // "Show#10" are included, while "Show#" itself is excluded because it was already
                // matched. Only items of the same client are taken.
                var tmpRtnVal = dataList.Where(val => val.ItemName.StartsWith(itemStatusData.ItemName) && val.ItemName != itemStatusData.ItemName && NameAndMachineNameMatch(val, val.ItemName)).ToList();

                // Natural, case-sensitive ordering puts "Show1_2" before "Show1_10".
                tmpRtnVal = tmpRtnVal.OrderBy(val => val.ItemName, PRIRORA.UtilsLib.NaturalSortComparer.AscendingCaseSensitive).ToList();

                rtnVal.AddRange(tmpRtnVal);
            }

            return rtnVal;
        }
    }

    class FilterClientDataByTypeNameCommand : FilterClientDataByTypeCommand
    {
        internal FilterClientDataByTypeNameCommand(ProxyClientDetails proxyClientDetails) : base()
        {
            this.ProxyDetails = proxyClientDetails;
        }

        protected override bool NameAndMachineNameMatch(BinaryProjectItemData val, string itemName)
        {
            // Requires an exact tag-name match with the proxy.
            return val.ItemName == itemName && val.ClientTagName == ProxyDetails.TagName;
        }
    }

    class FilterClientDataByNameTypeCommand : FilterClientDataByTypeCommand
    {
        internal FilterClientDataByNameTypeCommand(ProxyClientDetails proxyClientDetails) : base()
        {
            this.ProxyDetails = proxyClientDetails;
        }

        protected override bool NameAndMachineNameMatch(BinaryProjectItemData val, string itemName)
        {
            // Items with no tag never match; otherwise the tag must contain the proxy type name as
            // a substring.
            if (val.ClientTagName != null)
                return object.Equals(val.ItemName, itemName) ? val.ClientTagName.Contains(ProxyDetails.Type.ToString()) : false;
            else
                return false;
        }
    }
}
