using System.Threading.Tasks;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Control
{
    public abstract partial class SerialDeviceParameter<TFormattedValue>
    {
        /// <summary>
        /// Sends the latest requested value to the serial connection host on a task, unless it has
        /// been sent already; when the task completes, a value requested meanwhile is sent in turn.
        /// </summary>
        private void SendRequestedValue()
        {
            if (!FormattedValueNeedsProcessing)
            {
                return;
            }

            var requestedValue = m_requestedValue;
            var requestedValueTimestamp = m_requestedValueTimestamp;
            m_sendTask = Task.Run(() =>
            {
                if (ConvertFormattedValueToNativeValue(requestedValue, out string nativeValue) &&
                    m_serialConnectionHost.SendSetMessage(m_serialParameterName, nativeValue))
                {
                    m_sentValue = requestedValue;
                }

                // Marks the request as dealt with, sent or not, so it is not sent again.
                m_sentValueTimestamp = requestedValueTimestamp;
            });
            m_sendTask.ContinueWith(OnSendTaskCompleted);
        }
    }
}
