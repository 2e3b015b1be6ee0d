using System;

namespace PRIRORA.DraneNo.Metering
{
    public interface IHandlesSignalOverload
    {
        /// <summary>
        /// The slot whose overloads this handler receives.
        /// </summary>
        int MeterSlotNumber { get; }

        /// <summary>
        /// Invoked when signal overload has been detected on <see cref="MeterSlotNumber"/>
        /// </summary>
        void HandleOverload();

        /// <summary>
        /// Called when the overload detector will be reset.
        /// </summary>
        Func<IHandlesSignalOverload, bool> ResetLatchedOverloadCallback { get; set; }
    }
}
