namespace PRIRORA.DraneNo.IODevice.Hal
{
    /// <summary>
    /// Where a device's analogue IO on XLR4 connectors is hosted: a sub host of its own, beside the
    /// <see cref="SubHostId.Audio"/> one. A device with no such IO has no collection there.
    /// </summary>
    public static class Xlr4AnalogueIo
    {
        public const SubHostId Audio4 = SubHostId.Audio4;
    }
}
