using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;

namespace ViewModel
{
    /// <summary>
    /// One submenu per signal switcher instance, each with a single Input B key.
    /// </summary>
    internal class SignalSwitchersMenuBuilder : MenuBuilderBase
    {
        public static PRIRORA.UIFramework.MenuListNode AttachDatabase()
        {
            var result = NavigateBuilder(caption: "Signal Switchers");
            foreach (var i in AssignerRegularityHelper.AllRegulars(AssignerRegularity.SignalSwitcherSource))
            {
                // The label doubles as the shorthand, so the assigned key shows which switcher it
                // controls.
                var pathLabel = "Signal Switcher " + i.ToString();
                var urlPathLabel = NavigateBuilder(pathLabel);
                urlPathLabel.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(
                    displayName: "Input B",
                    fnName: "SignalSwitcherInputB",
                    assignerRegularity: AssignerRegularity.SignalSwitcherSource,
                    regular: i,
                    extra: 0,
                    functionLocation: AssignerFunctionLocation.MainPrirora,
                    hideFromEzUi: false,
                    shorthandName: pathLabel)));
                result.AddChild(urlPathLabel);
            }
            return result;
        }
    }
}
