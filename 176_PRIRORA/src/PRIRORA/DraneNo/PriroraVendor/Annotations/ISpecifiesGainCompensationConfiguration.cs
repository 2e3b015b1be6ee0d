namespace PRIRORA.DraneNo.PriroraVendor.Annotations
{
    /// <summary>
    /// A behaviour of a gain compensation reset parameter id: the ids of the gain it compensates and
    /// of the compensation point it resets.
    /// </summary>
    public interface ISpecifiesGainCompensationConfiguration<out TParameterId>
    {
        TParameterId CompensatedGainParameterId { get; }

        TParameterId CompensationPointParameterId { get; }
    }
}
