namespace PRIRORA.DraneNo.PriroraVendor
{
    using PRIRORA.DraneNo.PriroraVendor.Ownership;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkUtils.Platform;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// What the programs that reach the Dante devices over the assigner share.
    /// </summary>
    public static class RemoteDevicesUtil
    {
        /// <summary>
        /// Registers the value args of the Dante devices' enum functions (their ownership state and analogue input mode)
        /// with the assigner's serializers: as known types and as protobuf subtypes of <see cref="ValueEventArgs"/>, as
        /// 039 registers the IO network's.
        /// </summary>
        public static void RegisterAssignerEventArgsForDanteTypes()
        {
            ValueEventArgs.AddKnownTypes(typeof(EnumValueEventArgs<OwnershipState>), typeof(EnumValueEventArgs<AnalogueInputMode>));

            Singleton<ProtoBufTypeModelUtils>.Instance.AddExtraSubType(typeof(ValueEventArgs), typeof(EnumValueEventArgs<OwnershipState>));
            Singleton<ProtoBufTypeModelUtils>.Instance.AddExtraSubType(typeof(ValueEventArgs), typeof(EnumValueEventArgs<AnalogueInputMode>));
        }
    }
}
