namespace PRIRORA.DraneNo.PriroraVendor
{
    /// <summary>The parameters of a device's fan IO.</summary>
    public enum FanParameterId
    {
        SpeedRpm,
        Status,
    }
}
