using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.SoftKeys;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared
{
    /// <summary>
    /// The channel view's user keys ("ChannelViewUserButtonsControls" / "ChannelViewUserButtonsFunctions", Continuous 0 0,
    /// which the channel view's data root assigns): each key of the channel view's soft key group (034's
    /// UserKeyButtonsViewModel builds "ChannelViewUserButton." Switch, DisplayName and DisplayIndex at Fixed 0, the
    /// key's number) joined to the key's soft key function (a placeholder the soft key manager replaces), its label and
    /// its number. The function group is registered with the slave soft key function groups (built before the groups),
    /// which apply the replacements and renames the master sends.
    /// </summary>
    public class ChannelViewPopoutUserKeysGroup : GroupBuilder
    {
        public static readonly ControlGroupId ControlGroupId = new ControlGroupId("ChannelViewUserButtonsControls", AssignerRegularity.Continuous, 0, 0);
        public static readonly FunctionGroupId FunctionGroupId = new FunctionGroupId("ChannelViewUserButtonsFunctions", AssignerRegularity.Continuous, 0, 0);

        private const string ControlName = "ChannelViewUserButton.";

        protected override void BuildControlGroups()
        {
            var controls = new ControlGroup(ControlGroupId);
            foreach (int key in SoftKeyGroupIdUtils.SoftKeySlotIndices[SoftKeyGroupId.ChannelViewGroupId])
            {
                controls.AddControl(ControlName + "Switch", AssignerRegularity.Fixed, 0, key);
                controls.AddControl(ControlName + "DisplayName", AssignerRegularity.Fixed, 0, key);
                controls.AddControl(ControlName + "DisplayIndex", AssignerRegularity.Fixed, 0, key);
            }
        }

        protected override void BuildFunctionGroups()
        {
            var functions = new SoftKeyFunctionGroup(FunctionGroupId);
            foreach (int key in SoftKeyGroupIdUtils.SoftKeySlotIndices[SoftKeyGroupId.ChannelViewGroupId])
            {
                functions.AddPlaceholderFunction(key);
                functions.AddSoftKeyLabelFunction(key);
                functions.AddFunction(CommonFunctionStore.GetDisplayFunctionId(key.ToString(), LedColourType.Off));
            }

            SlaveSoftKeyFunctionGroups.TheInstance.AddSoftKeyFunctionGroups(SoftKeyGroupId.ChannelViewGroupId, functions);
        }
    }
}
