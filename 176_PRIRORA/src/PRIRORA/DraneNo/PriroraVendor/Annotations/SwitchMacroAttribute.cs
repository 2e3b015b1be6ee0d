using System;

namespace PRIRORA.DraneNo.PriroraVendor.Annotations
{
    /// <summary>
    /// Marks a multi-switch state parameter id as a macro that fires when the switch reaches
    /// <see cref="MacroFireState"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SwitchMacroAttribute : Attribute
    {
        public SwitchMacroAttribute(bool macroFireState)
        {
            MacroFireState = macroFireState;
        }

        public bool MacroFireState { get; }
    }
}
