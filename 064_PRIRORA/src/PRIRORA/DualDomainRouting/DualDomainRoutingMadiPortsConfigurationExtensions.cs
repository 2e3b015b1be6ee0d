namespace PRIRORA.DualDomainRouting
{
    using System.Diagnostics;
    using System.Linq;

    using PRIRORA.BulkIO;
    using PRIRORA.IONet.Domains;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// The madi port range driver extensions.
    /// </summary>
    public static class DualDomainRoutingMadiPortsConfigurationExtensions
    {
        /// <summary>
        /// The diagnostic output.
        /// </summary>
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("DualDomainRoutingMadiPortsConfigurationExtensions");

        /// <summary>
        /// The extension method that applies a <see cref="ISpecifiesDualDomainDevice"/> to 
        /// a driver.
        /// </summary>
        /// <param name="madiPortRangeDriver">
        /// The <see cref="MadiPortRangeDriver"/> to which the configuration will be applied. 
        /// </param>
        /// <param name="dualDomainDeviceConfiguration">
        /// The <see cref="ISpecifiesDualDomainDevice"/> which specifies the configuration to 
        /// apply.
        /// </param>
        /// <param name="ioFilter">
        /// The optional filter applied to the inputs and outputs.
        /// </param>
        public static void ApplyDualDomainChannelsConfiguration(this MadiPortRangeDriver madiPortRangeDriver, ISpecifiesDualDomainDevice dualDomainDeviceConfiguration, FilterDelegate ioFilter = null)
        {
            PriroraAssert.Assert(madiPortRangeDriver != null, "madiPortRangeDriver != null");
            PriroraAssert.Assert(dualDomainDeviceConfiguration != null, "dualDomainDeviceConfiguration != null");
            // Only primary port drivers of type MainDspCorePrimaryMadiPortDriver are serviced; any
            // other driver in the range is skipped, so its channels are neither marked nor have
            // their slots updated.
            MadiPortNetDomains[] madiPortNetDomains = madiPortRangeDriver.GetMadiPortNetDomains();

            // Inputs and outputs are flattened across every serviced port into one array each, so
            // the channel configuration selects against the combined set, not per port.
            var inputs = madiPortNetDomains.ResolveInputs();
            var outputs = madiPortNetDomains.ResolveOutputs();

            // With a filter, every channel is first marked as dual domain routing, and only then
            // is the set narrowed. Channels the filter drops keep that mark and still count
            // towards ConfigureSlots. Without a filter no blanket marking happens.
            if (ioFilter != null)
            {
                inputs.ForEach(x => global::DualDomainRouting.DomainTieLineExtensions.UnLabelActiveTieLines(x));
                outputs.ForEach(x => global::DualDomainRouting.DomainTieLineExtensions.UnLabelActiveTieLines(x));

                // The filter must return a non-null array, because the configure calls below
                // assert on it.
                inputs = ioFilter(inputs);
                outputs = ioFilter(outputs);
            }

            // Tie lines are set before dual domain routing for each direction. A channel picked by
            // both selections ends with whatever the later call leaves on it.
            ConfigureVirtualTieLines(inputs, dualDomainDeviceConfiguration.DualDomainChannelsInputConfiguration);
            ConfigureDualDomainRoutingChannels(inputs, dualDomainDeviceConfiguration.DualDomainChannelsInputConfiguration);

            ConfigureVirtualTieLines(outputs, dualDomainDeviceConfiguration.DualDomainChannelsOutputConfiguration);
            ConfigureDualDomainRoutingChannels(outputs, dualDomainDeviceConfiguration.DualDomainChannelsOutputConfiguration);

            // This must run last, because a slot's connected state is derived from the routing
            // marks set above.
            madiPortNetDomains.ConfigureSlots();
        }

        /// <summary>
        /// The driver method that returns the serviced <see cref="MadiPortNetDomains"/>
        /// </summary>
        /// <returns>
        /// The <see cref="MadiPortNetDomains"/>.
        /// </returns>
        private static MadiPortNetDomains[] GetMadiPortNetDomains(this MadiPortRangeDriver madiPortRangeDriver)
        {
            // Drivers of other types are dropped by OfType, so an empty range gives an empty array
            // and every later step does nothing.
            return madiPortRangeDriver.PrimaryMadiPortDrivers.OfType<MainDspCorePrimaryMadiPortDriver>().Select(x => x.MadiPortNetDomains).ToArray();
        }

        /// <summary>
        /// The <see cref="MadiPortNetDomains"/> extension method that returns the collected sources.
        /// </summary>
        /// <param name="madiPortNetDomains">
        /// The <see cref="MadiPortNetDomains"/> instance which will be serviced.
        /// </param>
        /// <returns>
        /// The <see cref="T:Domain[]"/>.
        /// </returns>
        private static Domain[] ResolveInputs(this MadiPortNetDomains[] madiPortNetDomains)
        {
            PriroraAssert.Assert(madiPortNetDomains != null, "madiPortNetDomains != null");
            // The order follows the driver order and then each port's own input order.
            return madiPortNetDomains.SelectMany(x => x.InputDomains).ToArray();
        }

        /// <summary>
        /// The <see cref="MadiPortNetDomains"/> extension method that returns the collected sinks.
        /// </summary>
        /// <param name="madiPortNetDomains">
        /// The <see cref="MadiPortNetDomains"/> instance which will be serviced.
        /// </param>
        /// <returns>
        /// The <see cref="T:Domain[]"/>.
        /// </returns>
        private static Domain[] ResolveOutputs(this MadiPortNetDomains[] madiPortNetDomains)
        {
            PriroraAssert.Assert(madiPortNetDomains != null, "madiPortNetDomains != null");
            return madiPortNetDomains.SelectMany(x => x.OutputDomains).ToArray();
        }

        /// <summary>
        /// Sets the <see cref="Domain"/> instances as VTL.
        /// </summary>
        /// <param name="domains">
        /// The <see cref="Domain"/> instances which are to be serviced.
        /// </param>
        /// <param name="dualDomainChannelsConfiguration">
        /// The <see cref="ISpecifiesDualDomainChannelsConfiguration"/> used to select the <see cref="Domain"/> instances
        /// which are to be made VTL.
        /// </param>
        private static void ConfigureVirtualTieLines(Domain[] domains, ISpecifiesDualDomainChannelsConfiguration dualDomainChannelsConfiguration)
        {
            PriroraAssert.Assert(domains != null, "domains != null");
            PriroraAssert.Assert(dualDomainChannelsConfiguration != null, "dualDomainChannelsConfiguration != null");

            // Only the channels chosen by the configuration are touched. The others keep whatever
            // state they already had.
            foreach (var domain in domains.SelectVirtualTieLinesChannels(dualDomainChannelsConfiguration))
            {
                Trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Configuring {0} as VTL.", domain.Address));
                global::DualDomainRouting.DomainTieLineExtensions.LabelActiveTieLines(domain);
            }
        }

        /// <summary>
        /// Sets the <see cref="Domain"/> instances as dual domain routing.
        /// </summary>
        /// <param name="domains">
        /// The <see cref="Domain"/> instances which are to be serviced.
        /// </param>
        /// <param name="dualDomainChannelsConfiguration">
        /// The <see cref="ISpecifiesDualDomainChannelsConfiguration"/> used to select the <see cref="Domain"/> instances
        /// which are to be made dual domain routing.
        /// </param>
        private static void ConfigureDualDomainRoutingChannels(Domain[] domains, ISpecifiesDualDomainChannelsConfiguration dualDomainChannelsConfiguration)
        {
            PriroraAssert.Assert(domains != null, "domains != null");
            PriroraAssert.Assert(dualDomainChannelsConfiguration != null, "dualDomainChannelsConfiguration != null");

            foreach (var domain in domains.SelectDualDomainRoutingChannels(dualDomainChannelsConfiguration))
            {
                Trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Configuring {0} as DDR.", domain.Address));
                global::DualDomainRouting.DomainTieLineExtensions.UnLabelActiveTieLines(domain);
            }
        }

        /// <summary>
        /// Sets the <see cref="Slot"/>s as connected where one or more of their <see cref="Domain"/>s 
        /// are set as dual domain routing channels.
        /// </summary>
        /// <param name="madiPortNetDomains">
        /// The <see cref="MadiPortNetDomains"/> instances whose <see cref="Slot"/>s are to be serviced.
        /// </param>
        private static void ConfigureSlots(this MadiPortNetDomains[] madiPortNetDomains)
        {
            // Each slot is recomputed from scratch from its sub-domains, so a slot with no dual
            // domain routing channel is set back to disconnected.
            foreach (var slot in madiPortNetDomains.Select(x => x.NetSlot))
            {
                // Any() on a slot with no sub-domains gives false, so such a slot is marked not
                // connected.
                slot.IsConnected = slot.SubDomains.Any(x => global::DualDomainRouting.DomainTieLineExtensions.IsNotLabelledAsActiveTieLine(x));
            }
        }
        
        /// <summary>
        /// The filter delegate.
        /// </summary>
        /// <param name="io">
        /// The io.
        /// </param>
        /// <returns>
        /// The <see cref="T:Domain[]"/>.
        /// </returns>
        public delegate Domain[] FilterDelegate(Domain[] io);
    }
}
