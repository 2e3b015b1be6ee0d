namespace PRIRORA.DraneNo.PriroraVendor
{
    /// <summary>The parameters of a device's temperature sensor IO.</summary>
    public enum TemperatureSensorParameterId
    {
        ValueInCelsius,
        OverheatThresholdInCelsius,
    }
}
