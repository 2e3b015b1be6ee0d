/*
 * A boolean generic function backed by the shared BoolValueEventArgs.False value. It wires a
 * switch assigner labelled "Lock User Keys", controller showfile storage and no grouping.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace Frontpanel.Broadcast
{
    internal class
        OutlineServicePaneEditor : BoolGenericFunction
    {
        private static readonly BoolValueEventArgs lineCacheAndcurrentPath = BoolValueEventArgs.False;

        public OutlineServicePaneEditor(string valuesDisposed, AssignerRegularity currentPath, int currentWindow,
            int parentNames) : base(lineCacheAndcurrentPath, false)
        {
            // The labels run from shortest to longest: "Lock", "Lkuser", then "Lock User Keys".
            SetFunctions(
                new SwitchGenericAssignerFunction(valuesDisposed, currentPath, currentWindow, parentNames,
                    new[] {"Lock", "Lkuser", "Lock User Keys"}, this),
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
