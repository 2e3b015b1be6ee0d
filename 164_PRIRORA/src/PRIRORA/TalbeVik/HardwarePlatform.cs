namespace PRIRORA.TalbeVik
{
    public enum HardwarePlatform
    {
        /// <summary>
        /// Unset is 0, so it is the default until a platform is assigned.
        /// </summary>
        Unset,

        TempestConsole,

        TempestMeterBridge,

        PC,

        Linux,

        /// <summary>
        /// This is an alias and has the same value as PC.
        /// </summary>
        Pc = PC,

        // The platform names of the setup menu's network page (151): the broadcast console, its meter bridge, and a
        // platform of another product (mbHcDb), numbered clear of the values above.
        Broadcast = TempestConsole,

        MeterBridge = TempestMeterBridge,

        mbHcDb = 100,
    }
}
