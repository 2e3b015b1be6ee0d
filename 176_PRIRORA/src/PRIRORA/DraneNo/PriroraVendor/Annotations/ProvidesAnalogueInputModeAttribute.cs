using System;

namespace PRIRORA.DraneNo.PriroraVendor.Annotations
{
    /// <summary>
    /// Marks the analogue input parameter id whose parameter gives the input's mic or line mode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ProvidesAnalogueInputModeAttribute : Attribute
    {
    }
}
