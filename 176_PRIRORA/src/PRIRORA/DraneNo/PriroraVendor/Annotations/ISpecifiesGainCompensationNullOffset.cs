namespace PRIRORA.DraneNo.PriroraVendor.Annotations
{
    /// <summary>
    /// A behaviour of a compensating trim gain parameter id that gives the gain offset at which the
    /// compensation is null.
    /// </summary>
    public interface ISpecifiesGainCompensationNullOffset
    {
        float DefaultNullOffset { get; }
    }
}
