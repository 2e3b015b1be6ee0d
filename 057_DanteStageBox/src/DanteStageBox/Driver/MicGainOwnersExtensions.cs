/*
 * Pushes one gain conditioning provider's auto pad switch and operating level to a set of mic gain
 * owners.
 */
namespace DanteStageBox.Driver
{
    using System.Collections.Generic;

    using PRIRORA.DanteStageBox.Driver;
    using PRIRORA.DraneNo.IODevice.Control;
    using PRIRORA.UtilsLib;

    internal static class MicGainOwnersExtensions
    {
        public static void UncheckDockingPane(this IEnumerable<IMicGainOwner> micGainOwners, IProvidesAnalogueGainConditioning analogueGainConditioningProvider)
        {
            PriroraAssert.Assert(analogueGainConditioningProvider != null, "analogueGainConditioningProvider != null");
            PriroraAssert.Assert(micGainOwners != null, "micGainOwners != null");

            foreach (IMicGainOwner micGainOwner in micGainOwners)
            {
                // Each owner first gets the auto pad switch, then every gain handler it yields is
                // set up with that switch and the operating level; an empty sequence does nothing.
                micGainOwner.ChangeTreeNodeAndDeleteImage(analogueGainConditioningProvider.AutoPadEnable);

                foreach (GainAdjustmentHandler gainAdjustmentHandler in micGainOwner.ReduceDockingPaneAndDeleteImage)
                {
                    gainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(analogueGainConditioningProvider.AutoPadEnable, analogueGainConditioningProvider.OperatingLevel);
                }
            }
        }
    }
}
