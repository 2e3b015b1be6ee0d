/*
 * Assigner function that presents a multiple-choice list of string values. It forbids ordinary
 * input, allows output, and also enables input from the assigner manager. The second constructor
 * builds its FunctionId from name, regularity, regular and index, and any input received is
 * ignored.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ConsoleRouting.RemoteClientSupport
{
    /// <summary>
    /// An assigner function that returns a list of names for hosts in the network.
    /// </summary>
    public sealed class DomainNamesAssignerFunction : DisableableAssignerFunction
    {
        public DomainNamesAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.MultipleChoice, new StringListValueEventArgs(), InputValidity.Forbidden, OutputValidity.Allowed, DisplayUnits.Unspecified)
        {
            SetInputValidity(InputValidity.AssignerManager, true);
        }

        public DomainNamesAssignerFunction(string name, AssignerRegularity regularity, int regular, int index)
            : this(new FunctionId(name, regularity, regular, index))
        {
        }

        protected override void Input(ValueEventArgs e) { }
    }
}
