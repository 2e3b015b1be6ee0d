using PRIRORA.AssignerLib;
using PRIRORA.ConsoleIO;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ConsoleRouting.RemoteClientSupport
{
    /// <summary>
    /// An assigner function that provides a list of DomainNames (offline and online) for every host that contains
    /// a physical I/O device such as Dsp or Gpi hardware.
    /// </summary>
    public sealed class IoPhysicalDeviceNameAssignerFunction : DisableableAssignerFunction
    {
        /// <summary>
        /// Multiple-choice list of domain names. User input is disallowed, and only the assigner
        /// manager may write it.
        /// </summary>
        public IoPhysicalDeviceNameAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.MultipleChoice, new DomainNamesValueEventArgs(), InputValidity.Forbidden, OutputValidity.Allowed, DisplayUnits.Unspecified)
        {
            SetInputValidity(InputValidity.AssignerManager, true);
        }

        /// <summary>
        /// Builds the FunctionId from its four parts and then uses the FunctionId constructor.
        /// </summary>
        public IoPhysicalDeviceNameAssignerFunction(string name, AssignerRegularity regularity, int regular, int index)
            : this(new FunctionId(name, regularity, regular, index))
        {
        }

        /// <summary>
        /// Input is ignored on purpose, so this function only outputs values.
        /// </summary>
        protected override void Input(ValueEventArgs e) { }
    }
}
