namespace DanteFacade.ConMon
{
    /// <summary>
    /// Generates sample_rate_control messages.
    /// </summary>
    public class SampleRateControlMessageFactory
    {
    }
}
