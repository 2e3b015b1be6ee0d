using System;
using System.Collections.Generic;
using System.Linq;


namespace PRIRORA.AudioEngineLib
{
    // This does the processing for a Phase Scope meter
    public abstract class PhaseScopeProcess : MeteredProcessBlock, IGraphableProcessBlock, IInOutProcess, ISampleRateAwareProcess
    {

        // A const for initialising the local sample rate variable, such that it
        // will not match either of the project's currently allowed sample rates
        public const double INIT_SAMPLE_RATE = 99999;

        // List of MeterIDs to use for signal and peak hold metering
        protected List<SignalAndPeakMeterIDs> m_sigPeakMeterIDs;

        // List of MeterGraphIDs a GRAPH message sent by this block will include
        protected List<MeterGraphID> m_meterGraphIDs;

        // Number of inputs & outputs
        private readonly int numInOuts;

        // DSP handle for first process block channel
        private readonly int handlerStart;

        // Set Input Route DSP message code (first input)
        private readonly int setInputRouteMsgCode;

        // Set In State DSP message code
        private readonly int setInStateMsgCode;

        // Set Sample Rate DSP message code
        private readonly int setSampleRateMsgCode;

        // Set Meter Type DSP message code
        private readonly int setMeterTypeMsgCode;

        // Set Peak Hold Time DSP message code
        private readonly int setPeakHoldTimeMsgCode;

        // Peak Hold Reset DSP message code
        private readonly int peakHoldResetMsgCode;

        // Set Leq Integration Time DSP message code
        private readonly int setLeqIntegrationTimeMsgCode;

        // Leq reset DSP message code
        private readonly int leqResetMsgCode;

        // Set Phase To Invert DSP message code
        private readonly int setPhaseInvertMsgCode;

        // Convenient list of DSP handles for first process block channel to input
        // Index here should match that of those in ProjectLists.inputList to avoid confusion
        protected int[] m_inputRoute;

        // Enable state of process block
        protected bool m_inState;

        // Sample rate, required for meter filtering
        protected double m_sampleRate;

        // Meter signal type
        protected uint m_meterType;

        // Peak-hold time
        protected float m_peakHoldTime;

        // perceived-volume time
        protected float m_leqTime;

        // List of invert phase state
        protected bool[] m_phaseInvert;

        // Zoom setting
        protected float m_zoom;

        // Constructor
        protected PhaseScopeProcess(ISendsToConnections connections, int scopeNum, List<MeterID> meterIdList,
                                    int numInputs, int startSlot, int setInputRouteMsgCode, int setInStateMsgCode,
                                    int setSampleRateMsgCode, int setMeterTypeMsgCode, int setPeakHoldTimeMsgCode,
                                    int peakHoldResetMsgCode, int setLeqIntegrationTimeMsgCode, int leqResetMsgCode,
                                    int setPhaseInvertMsgCode)
            : base(connections, scopeNum, meterIdList)
        {
            numInOuts = numInputs;
            handlerStart = startSlot;
            this.setInputRouteMsgCode = setInputRouteMsgCode;
            this.setInStateMsgCode = setInStateMsgCode;
            this.setSampleRateMsgCode = setSampleRateMsgCode;
            this.setMeterTypeMsgCode = setMeterTypeMsgCode;
            this.setPeakHoldTimeMsgCode = setPeakHoldTimeMsgCode;
            this.peakHoldResetMsgCode = peakHoldResetMsgCode;
            this.setLeqIntegrationTimeMsgCode = setLeqIntegrationTimeMsgCode;
            this.leqResetMsgCode = leqResetMsgCode;
            this.setPhaseInvertMsgCode = setPhaseInvertMsgCode;
        }

        // Struct for pairing up signal and peak hold meter ids for this process block
        public struct SignalAndPeakMeterIDs
        {
            public MeterID SignalMeterID;
            public MeterID PeakHoldMeterID;
        }

        // Access to this block's list of signal and peak hold meter id pairs
        public IReadOnlyList<SignalAndPeakMeterIDs> SigPeakMeterIDs { get { return m_sigPeakMeterIDs; } }

        #region Implement IInOutProcess methods

        // Return the number of inputs this Process Block has
        public override int NumInputs
        {
            get { return numInOuts; }
        }

        // Return the number of outputs this Process Block has
        public override int NumOutputs
        {
            get { return numInOuts; }
        }

        // Set the given input to route from the specified route
        public override void SetInputRoute(int input, int route)
        {
            // lock DSP while we set our status variable and send the message to it
            lock (m_lock)
            {
                // input must be within m_inputRoute, otherwise this throws before the send.
                m_inputRoute[input] = route;
                SendIntIntMessage(setInputRouteMsgCode, input, m_inputRoute[input]);
            }
        }

        // Return the route with which to drive a given input
        public override int GetInputRoute(int input)
        {
            int ret;

            lock (m_lock)
            {
                ret = m_inputRoute[input];
            }

            return ret;
        }

        // Given one of this Process Block's output numbers (relative to zero), return the route that that output is currently being sent to
        public override int GetOutputSlot(int output)
        {
            // Each block owns NumOutputs consecutive slots. For example, 2 outputs for block 3
            // gives handlerStart + 6 + output.
            return handlerStart + NumOutputs * Num + output;
        }
        #endregion

        // Enable state of entire block
        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(setInStateMsgCode, m_inState);
                }
            }
        }

        // Notify the Process Block of the current sample rate
        double ISampleRateAwareProcess.SampleRate
        {
            set
            {
                lock (m_lock)
                {
                    m_sampleRate = value;
                    SendDoubleMessage(setSampleRateMsgCode, m_sampleRate);
                }
            }
        }

        // Access the meter graph id list from this Process Block
        public IReadOnlyList<MeterGraphID> MeterGraphIDList { get { return m_meterGraphIDs; } }

        // Specifies which data will be graphed
        public uint MeterType
        {
            set
            {
                lock (m_lock)
                {
                    m_meterType = value;
                    SendUIntMessage(setMeterTypeMsgCode, m_meterType);
                }
            }
        }

        // Peak hold time
        // This value is in seconds, and must match the specified from the range of the Peak Hold Time parameter as defined in Parameter space
		public float PeakHoldTime
        {
            set
            {
                lock (m_lock)
                {
                    m_peakHoldTime = value;
                    SendFloatMessage(setPeakHoldTimeMsgCode, m_peakHoldTime);
                }
            }
        }

        // Leq integration time
        // This value is in seconds, and must match the specified from the range of the leqIntegration Time parameter as defined in Parameter space
        public float LeqIntegrationTime
        {
            set
            {
                lock (m_lock)
                {
                    m_leqTime = value;
                    SendFloatMessage(setLeqIntegrationTimeMsgCode, m_leqTime);
                }
            }
        }

        // Methods for setting grouped parameters:

        // Phase invert state of a single input
        public void SetPhaseInvert(int input, bool invert)
        {
            // Out-of-range inputs are ignored here, unlike SetInputRoute, which would throw.
            if (input < 0 || input >= m_phaseInvert.Length)
            {
                return;
            }

            lock (m_lock)
            {
                m_phaseInvert[input] = invert;
                SendIntBoolMessage(setPhaseInvertMsgCode, input, m_phaseInvert[input]);
            }
        }

        // Reset Leq
        public void ResetLeqA()
        {
            // A reset is a one-off command, so no state is stored; it always sends true.
            lock (m_lock)
            {
                SendBoolMessage(leqResetMsgCode, true);
            }
        }

        // Reset Peak Hold
        public void ResetPeakHold()
        {
            lock (m_lock)
            {
                SendBoolMessage(peakHoldResetMsgCode, true);
            }
        }
    }
}
