/*
 * Names the gate and comp setup modes, with display text in Description attributes.
 */
using System.ComponentModel;

namespace PRIRORA.ViewModel
{
    public enum CompGateSetupViewModelMode
    {
        [Description("GATE")]
        Gate,
        [Description("COMP")]
        Comp
    }
}
