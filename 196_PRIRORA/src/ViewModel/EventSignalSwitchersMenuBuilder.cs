using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;
using PRIRORA.ViewModel.MenuLists;

namespace ViewModel
{
    internal class EventSignalSwitchersMenuBuilder : MenuBuilderBase
    {
        public EventSignalSwitchersMenuBuilder() : base() {

        }

        /// <summary>
        /// Builds one submenu per signal switcher index, each holding an "Input B" item. captionSet
        /// is not read.
        /// </summary>
        public static MenuListNode AttachDatabase(MenuListsManager.EventMenuType captionSet)
        {
            MenuListNode commandRoot = NavigateBuilder("Signal Switchers");
            
            // Each switcher's index is passed into its item, so each Input B key addresses its own
            // switcher.
            foreach (int order in AssignerRegularityHelper.AllRegulars(AssignerRegularity.SignalSwitcher))
            {
                string jobName = "Signal Switcher " + order.ToString();
                MenuListNode job = NavigateBuilder(jobName);
                
                job.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(
                    "Input B",
                    "SignalSwitcherInputB",
                    AssignerRegularity.SignalSwitcher,
                    order,
                    0,
                    AssignerFunctionLocation.Event,
                    false,
                    jobName)));
                
                commandRoot.AddChild(job);
            }

            return commandRoot;
        }
        
    }
}
