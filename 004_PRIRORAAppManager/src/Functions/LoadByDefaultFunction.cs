/*
 * A Boolean generic function, defaulting to false, shown as a white switch with console storage
 * and no grouping. UpdateHardware does nothing, so the value is only held and stored here.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AppManager.Functions
{
    public class LoadByDefaultFunction : BoolGenericFunction
    {
        static readonly BoolValueEventArgs defaultValue = BoolValueEventArgs.False;

        public LoadByDefaultFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends)
            : base(defaultValue, false)
        {
            SetFunctions(new SwitchGenericAssignerFunction(name, regularity, regular, index, legends, this), new ConsoleStorageGenericStorage(this), new NoGenericGrouping(this));
            GenericAssignerFunction.SetBaseColour(LedColourType.White);
        }

        protected override void UpdateHardware() { }
    }
}
