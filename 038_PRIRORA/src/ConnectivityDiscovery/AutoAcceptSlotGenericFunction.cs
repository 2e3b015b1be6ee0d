using PRIRORA.GenericFunctionLib;

using PRIRORA.NetworkTypes;

using PRIRORA.StatusBarLib;

using PRIRORA.UtilsLib;

namespace ConnectivityDiscovery
{
    /// <summary>
    ///     Summary description for AutoAcceptSlotGenericFunction.
    /// </summary>
    internal class AutoAcceptSlotGenericFunction : BoolGenericFunction
    {
        // added '_' here to avoid compile ambiguity
        // ReSharper disable once InconsistentNaming
        private static readonly BoolValueEventArgs _False = new BoolValueEventArgs(false);

        private static readonly string[] commandNames = { "ASlt", "Auto Accept Slot" };

        public AutoAcceptSlotGenericFunction(int regular) : base(_False, false)
        {
            const string autoAcceptSlotSourceCommand = "Auto Accept Slot";
            const AssignerRegularity autoAcceptSlotSourceRegularity = (AssignerRegularity)71;
            SetFunctions(new SwitchGenericAssignerFunction(autoAcceptSlotSourceCommand, autoAcceptSlotSourceRegularity, regular, 0, commandNames, this),
                new ConsoleStorageGenericStorage(this), new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
        }
    }
}
