namespace PRIRORA.DraneNo.PriroraVendor
{
    /// <summary>The parameters of a device's power supply IO.</summary>
    public enum PsuParameterId
    {
        Status,
    }
}
