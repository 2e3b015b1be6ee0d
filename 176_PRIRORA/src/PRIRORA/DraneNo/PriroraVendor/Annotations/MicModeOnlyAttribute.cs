using System;

namespace PRIRORA.DraneNo.PriroraVendor.Annotations
{
    /// <summary>
    /// Marks an analogue input parameter id whose parameter applies only while the input is in mic
    /// mode (see <see cref="ProvidesAnalogueInputModeAttribute"/>).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MicModeOnlyAttribute : Attribute
    {
    }
}
