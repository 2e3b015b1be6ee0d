namespace PRIRORA.DraneNo.IODevice.Construction
{
    // The pairs that the ConMon parameter builders' queries carry from one step to the next
    // (PriroraConMonDeviceParametersBuilder, PriroraConMonDeviceChannelParametersBuilder): each
    // holds two values under the names the queries read.

    /// <summary>A device parameter entry with its ConMon parameter id attribute.</summary>
    internal sealed class DeviceParameterWithAttribute<TEntry, TAttribute>
    {
        public readonly TEntry deviceParamIdAndParamDriver;
        public readonly TAttribute priroraConMonParamIdAttribute;

        public DeviceParameterWithAttribute(TEntry deviceParamIdAndParamDriver, TAttribute priroraConMonParamIdAttribute)
        {
            this.deviceParamIdAndParamDriver = deviceParamIdAndParamDriver;
            this.priroraConMonParamIdAttribute = priroraConMonParamIdAttribute;
        }
    }

    /// <summary>A channel parameter entry with its ConMon parameter id attribute.</summary>
    internal sealed class ChannelParameterWithAttribute<TEntry, TAttribute>
    {
        public readonly TEntry channelParamIdAndParamDriver;
        public readonly TAttribute priroraConMonParamIdAttribute;

        public ChannelParameterWithAttribute(TEntry channelParamIdAndParamDriver, TAttribute priroraConMonParamIdAttribute)
        {
            this.channelParamIdAndParamDriver = channelParamIdAndParamDriver;
            this.priroraConMonParamIdAttribute = priroraConMonParamIdAttribute;
        }
    }

    /// <summary>A group of channel parameters with the component id built for it.</summary>
    internal sealed class GroupWithComponentId<TGroup, TComponentId>
    {
        public readonly TGroup grp;
        public readonly TComponentId componentId;

        public GroupWithComponentId(TGroup grp, TComponentId componentId)
        {
            this.grp = grp;
            this.componentId = componentId;
        }
    }

    /// <summary>A grouped entry with its parameter drivers.</summary>
    internal sealed class GroupWithDrivers<TGrouped, TDrivers>
    {
        private readonly TGrouped grouped;
        public readonly TDrivers paramDrivers;

        public GroupWithDrivers(TGrouped grouped, TDrivers paramDrivers)
        {
            this.grouped = grouped;
            this.paramDrivers = paramDrivers;
        }

        /// <summary>The grouped entry.</summary>
        public TGrouped at() => grouped;
    }

    /// <summary>An entry with its drivers and the version history of its parameter.</summary>
    internal sealed class GroupWithHistory<TWithDrivers, THistory>
    {
        private readonly TWithDrivers withDrivers;
        public readonly THistory paramVersionActionHistory;

        public GroupWithHistory(TWithDrivers withDrivers, THistory paramVersionActionHistory)
        {
            this.withDrivers = withDrivers;
            this.paramVersionActionHistory = paramVersionActionHistory;
        }

        /// <summary>The entry with its drivers.</summary>
        public TWithDrivers au() => withDrivers;
    }
}
