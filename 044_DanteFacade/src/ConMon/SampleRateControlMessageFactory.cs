/*
 * Builds sample rate messages for a named device through AudinateMessage.Build. The query carries
 * no value, while the control message puts the rate in both its label and its uint payload.
 */
namespace DanteFacade.ConMon
{
    /// <summary>
    /// Generates sample_rate_control messages.
    /// </summary>
    public class SampleRateControlMessageFactory
    {
        public TxMessage BuildQueryMessage(string deviceName)
        {
            return AudinateMessage.Build(deviceName, AudinateMessage.SampleRateQuery, "sample rate query");
        }

        public TxMessage BuildControlMessage(string deviceName, uint sampleRate)
        {
            return AudinateMessage.Build(deviceName, AudinateMessage.SampleRateControl, "sample rate " + sampleRate, sampleRate);
        }
    }
}
