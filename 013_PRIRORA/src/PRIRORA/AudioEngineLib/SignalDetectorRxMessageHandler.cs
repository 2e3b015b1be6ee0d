/*
 * Tracks whether each signal detector currently sees signal, updating from SIGNAL_DETECTORS
 * messages and raising IsSignalPresentChanged when a detector's state flips. The constructor
 * registers the handler and sizes the state array, with every detector starting at no signal.
 */
using AudioEngine;

namespace PRIRORA.AudioEngineLib
{
	public class SignalDetectorRxMessageHandler
	{
        private readonly DspConnections m_dspConnections;
		private readonly bool[] m_signalIsPresent;

		public delegate void MessageReveivedHandler(int processBlockNum, bool signalIsPresent);

		public SignalDetectorRxMessageHandler(DspConnections dspConnections, int maxSignalDetectors)
		{
            m_dspConnections = dspConnections;

            m_dspConnections.RegisterHandler(CompositeRxMessageID.SIGNAL_DETECTORS,
                new Connection.StubInfo(HandleSignalDetectorsMessage));

            m_signalIsPresent = new bool[maxSignalDetectors];
            for (int i = 0; i < maxSignalDetectors; i++)
                m_signalIsPresent[i] = false;
		}

		public bool IsSignalPresent(int sdt)
		{
            return m_signalIsPresent[sdt];
		}

		public event MessageReveivedHandler IsSignalPresentChanged;

        private void HandleSignalDetectorsMessage(RxMessage msg)
		{
            // Messages from any connection other than the active one are ignored.
            if (m_dspConnections.MessageSourceIsActiveConnection(msg.ResolveMenuItem))
            {
                int count = msg.ReadInt();
                for (int i = 0; i < count; i++)
                {
                    int sdtNum = msg.ReadInt();
                    bool signalIsPresent = msg.ReadBool();
                    // The number and flag are read before the range check, so skipping a bad
                    // detector number keeps the following entries aligned.
                    if (sdtNum < 0 || sdtNum >= m_signalIsPresent.Length)
                        continue;
                    if (signalIsPresent != m_signalIsPresent[sdtNum])
                    {
                        // The event fires before the array is updated, so a handler calling
                        // IsSignalPresent still sees the previous value.
                        IsSignalPresentChanged?.Invoke(sdtNum, signalIsPresent);
                        m_signalIsPresent[sdtNum] = signalIsPresent;
                    }
                }
            }
        }
	}
}
