using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.FrontPanel.Shared
{
    /// <summary>
    /// What the DAW query switches of the channel and master tiles do: select the DAW channel (None), arm it to
    /// record (Rec) or switch its automation (Auto). The action is an enum function (one per front panel module);
    /// when it changes, every DAW query group (the parent group, one per path) gets the action's group swapped in at
    /// its swap point, the selection group for None.
    /// </summary>
    public class DawQueryGroupSwapper
    {
        public enum DawQueryAction
        {
            None,
            Rec,
            Auto
        }

        private readonly string parentGroupName;
        private readonly string swapPoint;
        private readonly string selGroupName;
        private readonly string recGroupName;
        private readonly string autoGroupName;

        public DawQueryGroupSwapper(string actionFunctionName, string parentGroupName, string swapPoint, string selGroupName, string recGroupName, string autoGroupName)
        {
            this.parentGroupName = parentGroupName;
            this.swapPoint = swapPoint;
            this.selGroupName = selGroupName;
            this.recGroupName = recGroupName;
            this.autoGroupName = autoGroupName;

            foreach (int module in AssignerRegularityHelper.AllRegulars(AssignerRegularity.FrontPanelModuleTypes))
            {
                new EventEnumAssignerFunction<DawQueryAction>(actionFunctionName, AssignerRegularity.FrontPanelModuleTypes, module, 0, DawQueryAction.None, SwapIn);
            }
        }

        /// <summary>Swaps the action's group into every DAW query group.</summary>
        public void SwapIn(DawQueryAction action)
        {
            string groupName = action == DawQueryAction.Rec ? recGroupName : action == DawQueryAction.Auto ? autoGroupName : selGroupName;
            foreach (FunctionGroup parent in Singleton<GroupManager>.Instance.GetFunctionGroupDictionary().Values.Where(group => group.Id.Name == parentGroupName).ToList())
            {
                parent.Swap(swapPoint, new FunctionGroupId(groupName, parent.Id.Regularity, parent.Id.Regular, parent.Id.Index));
            }
        }
    }
}
