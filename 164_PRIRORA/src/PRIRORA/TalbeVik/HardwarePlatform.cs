namespace PRIRORA.TalbeVik
{
    public enum HardwarePlatform
    {
        Unset,

        TempestConsole,

        TempestMeterBridge,

        PC,

        Linux,

        Pc = PC,
    }
}
