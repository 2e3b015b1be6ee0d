/*
 * Applies a dual domain device configuration to a Dante host, or resets the host. Each method
 * creates a DanteSubHostTieLinesLabeler for the host, calls it once and disposes it through using.
 */
using DualDomainRouting;
using PRIRORA.IODevice;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting
{
    public static class DualDomainRoutingDeviceConfigurationExtensions
    {
        public static void ApplyDualDomainChannelsConfiguration(this DanteDeviceDriver danteDeviceDriver, ISpecifiesDualDomainDevice dualDomainChannelsConfiguration)
        {
            PriroraAssert.Assert(danteDeviceDriver != null);
            PriroraAssert.Assert(dualDomainChannelsConfiguration != null);
            // The using block disposes the labeler even if applying the configuration throws.
            using (var _ = new DanteSubHostTieLinesLabeler(danteDeviceDriver.NetHost))
            {
                _.ApplyDeviceConfiguration(dualDomainChannelsConfiguration);
            }
        }

        /// <summary>
        /// Works the same as the driver overload but takes the host directly, for callers that hold
        /// a Host rather than its driver.
        /// </summary>
        public static void ApplyDualDomainChannelsConfiguration(this Host danteDeviceHostDomain, ISpecifiesDualDomainDevice dualDomainChannelsConfiguration)
        {
            PriroraAssert.Assert(danteDeviceHostDomain != null);
            PriroraAssert.Assert(dualDomainChannelsConfiguration != null);
            using (var _ = new DanteSubHostTieLinesLabeler(danteDeviceHostDomain))
            {
                _.ApplyDeviceConfiguration(dualDomainChannelsConfiguration);
            }
        }

        /// <summary>
        /// Resets the host by labelling all of its tie lines as virtual; no configuration is
        /// needed.
        /// </summary>
        public static void ClearConfguration(this DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null);
            using (var _ = new DanteSubHostTieLinesLabeler(danteDeviceDriver.NetHost))
            {
                _.LabelAllAsVirtualTieLines();
            }
        }
    }

}
