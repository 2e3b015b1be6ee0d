/*
 * A boolean generic function backed by the shared BoolValueEventArgs.True value. It wires a switch
 * assigner labelled "Show Path Name", controller showfile storage and no grouping.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace Frontpanel.Broadcast
{
    internal class CommandManagerPaneEditor :
        BoolGenericFunction
    {
        private static readonly BoolValueEventArgs reasonAvailableAndcurrentPath =
            BoolValueEventArgs.True;

        public CommandManagerPaneEditor(string valuesDisposed, AssignerRegularity currentPath, int currentWindow,
            int parentNames) : base(reasonAvailableAndcurrentPath, false)
        {
            // The label array holds three spellings of one name, from shortest to longest.
            SetFunctions(
                new SwitchGenericAssignerFunction(valuesDisposed, currentPath, currentWindow, parentNames,
                    new[] {"SPtN", "ShPthN", "Show Path Name"}, this),
                new ShowfileStorageGenericStorage(this, GenericStorageProjectItemType.Controller),
                new NoGenericGrouping(this));
        }

        /// <summary>
        /// Left empty, so this function drives no hardware of its own.
        /// </summary>
        protected override void UpdateHardware()
        {
        }
    }
}
