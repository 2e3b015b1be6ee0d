using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Gate with an audio input and a sidechain input. Its outputs are the gated audio and a key
    /// output, each taken from its own slot range.
    /// </summary>
    public sealed class RackGateProcess : MeteredProcessBlock, IInOutProcess, IFormattableProcess
	{
        private bool useExternalSidechain;

        // DSP slot number for audio input
        private int inputRoute;

        // DSP slot number for sidechain input
        private int sidechainRoute;

        // DSP slot number for gain read and write group that will allow us to read the output gain for multiple processes (dyns) containing this gate
        private uint readGroup;
        private uint writeGroup;

        // Gate is in passthrough or it's fully linked
        private bool inState;

        // Threshold, above which the signal will be allowed (dB)
        private double threshold;

        // Depth of attenuation when gated (dB)
        private double depth;

        // Time we hold the gate open after the signal goes below threshold (samples)
        private int hold;

        // Time in which the gate adjusts the attenuation down towards the target depth (s)
        private double attack;

        // Time in which the gate adjusts the attenuation up towards full signal (s)
        private double release;

        // Type of Gain Detection
        private bool peakMode;

        // Gate's filter frequency settings
        private double hpfFreqW0;
        private double lpfFreqW0;
        // How the filtering is handled
        private bool filtIn;

        // Gate's duckingMode
        private bool duckMode;

        // Public constructor
        public RackGateProcess(ISendsToConnections connections, int gateNum)
            : base(connections, gateNum, new List<MeterID>() { new MeterID(16, gateNum) })
        {
            // The default is the internal key, so the sidechain follows the audio input until
            // UseExternalSidechain(true) is called.
            useExternalSidechain = false;

            Init();
        }

        #region Implement ProcessBlock methods

        // Initialise ourselves for a new project
        public override void Init()
        {
            inputRoute = FixedRoutes.SILENCE;
            sidechainRoute = FixedRoutes.SILENCE;
            useExternalSidechain = false;

            inState = false;
            readGroup = (uint)Num;
            writeGroup = (uint)Num;
            peakMode = false;
            threshold = 0.0;
            depth = 0.0;
            attack = 0.0;
            release = 0.0;
            hold = 0;

            hpfFreqW0 = 1;
            lpfFreqW0 = 1;
            filtIn = false;

            duckMode = false;
        }

        // Resend our current settings to the given connection
        // NOTE DSP must be locked before calling this method
        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // Construct a GateProcessBlock message and send it to the specified connection
                TxMessage m = TxMessage.Allocate(4500, 128);
                m.AddInt(this.Num);
                m.AddBool(m_used);
                m.AddBool(inState);
                m.AddInt(inputRoute);
                // The sidechain slot sent here is the route currently in effect, not the stored
                // sidechainRoute.
                m.AddInt(GetSidechainSourceRoute());
                m.AddUInt(readGroup);
                m.AddUInt(writeGroup);
                m.AddBool(peakMode);
                m.AddFloat((float)threshold);
                m.AddFloat((float)depth);
                // The double settings are narrowed to float on the wire and again in Check, so
                // both compare at float precision.
                m.AddFloat((float)attack);
                m.AddFloat((float)release);
                m.AddFloat((float)hpfFreqW0);
                m.AddFloat((float)lpfFreqW0);
                m.AddInt(hold);
                m.AddBool(filtIn);
                m.AddBool(duckMode);

                connectionsForResend.SendMessage(m, false);
            }
        }

        // Return the number of output this Process Block has
        public override int NumOutputs
        {
            get { return 2; }
        }

        // Get the number of inputs this Process Block has
        public override int NumInputs
        {
            // Audio input and sidechain input
            get { return 2; }
        }

        // Return the current route with which to drive the sidechain
        private int GetSidechainSourceRoute()
        {
            lock (m_lock)
            {
                return useExternalSidechain ? sidechainRoute : inputRoute;
            }
        }

        
        // Connect a sidechain to the engine
        private void LoadConnection()
        {
            // Resends the key route whenever the audio input, the sidechain route or the source
            // selection changes.
            lock (m_lock)
            {
                SendIntMessage(4508, GetSidechainSourceRoute());
            }
        }

        // Specify whether or not the gate uses an external sidechain
        public void UseExternalSidechain(bool useExternalSidechain)
        {
            lock (m_lock)
            {
                // Store the new key state
                this.useExternalSidechain = useExternalSidechain;
                
                // (Re)Route the sidechain
                LoadConnection();
            }
        }

        // Set the given input to route from the specified route
        public override void SetInputRoute(int input, int route)
        {
            // Input 1 only stores the route; it reaches the DSP only while the external sidechain
            // is selected. Inputs other than 0 and 1 are ignored.
            lock (m_lock)
            {
                // Input '0' is the audio input, input '1' is the keyin
                if (input == 0)
                {
                    // Store the new input
                    inputRoute = route;

                    // Send it to the DSP
                    SendIntMessage(4506, inputRoute);

                    // If we are driving the key input from the standard input, alter the keyin routing
                    if (!useExternalSidechain)
                        LoadConnection(); // Route key input back to the selected slot
                }
                else if (input == 1)
                {
                    // Store the new keyin
                    sidechainRoute = route;

                    // If we are driving the key input from the external keyin input, alter the keyin routing
                    if (useExternalSidechain)
                        LoadConnection(); // Route keyin to the selected slot
                }
            }
        }

        // Return the route with which to drive a given input
        public override int GetInputRoute(int input)
        {
            lock (m_lock)
            {
                // Input '0' is the audio input, input '1' is the keyin
                if (input == 0)
                    return inputRoute;         // Return the audio input currently in use

                if (input == 1)
                    return sidechainRoute;     // Return the keyin currently in use

                return FixedRoutes.SILENCE;    // Return silence for any other input
            }
        }

        // Given one of this Process Block's output numbers (relative to zero), return the route that that output is currently being sent to
        public override int GetOutputSlot(int output)
        {
            int startSlot;

            //output '0' is the gain block's Out1, '1' is the keyOut
            if (output == 1)
                startSlot = FixedRoutes.RACK_GATE_KEY_START_SLOT;
            else
                startSlot = FixedRoutes.RACK_GATE_START_SLOT;

            return startSlot + Num;
        }
        #endregion

        // The gate's current state
        // true - gate is active
        // false - gate is in passthrough mode, gain = 0dB
        public bool InState
        {
            set
            {
                lock (m_lock)
                {
                    // Store the new inState
                    inState = value;

                    // Send it to the DSP
                    SendBoolMessage(4504, inState);
                }
            }
        }

        // The gate's gain detection mode
        public bool PeakMode
        {
            set
            {
                lock (m_lock)
                {
                    // Set the new peakMode
                    peakMode = value;

                    // Send it to the DSP
                    SendBoolMessage(4528, peakMode);
                }
            }
        }

        // Gain reduction monitoring groups
        public uint ReadGroup
        {
            set
            {
                lock (m_lock)
                {
                    // Set the new read group
                    readGroup = value;

                    // Send it to the DSP
                    SendUIntMessage(4510, readGroup);
                }
            }
        }

        public uint WriteGroup
        {
            set
            {
                lock (m_lock)
                {
                    //Set the write group
                    writeGroup = value;

                    // Send it to the DSP
                    SendUIntMessage(4512, writeGroup);
                }
            }
        }
		    
        
        // The gate's detection signal threshold
        public double Threshold
        {
            set
            {
                lock (m_lock)
                {
                    // Store the new threshold
                    threshold = value;

                    // Send it to the DSP
                    SendFloatMessage(4514, (float)threshold);
                }
            }
        }

        // The gate's depth of attenuation when gating
        public double Depth
        {
            set
            {
                lock (m_lock)
                {
                    // Store the new depth
                    depth = value;

                    // Send it to the DSP
                    SendFloatMessage(4518, (float)depth);
                }
            }
        }

        // The gate's attack time
        public double Attack
        {
            set
            {
                lock (m_lock)
                {
                    // Store the new attack
                    attack = value;

                    // Send it to the DSP
                    SendFloatMessage(4524, (float)attack);
                }
            }
        }

        // The gate's release time
        public double Release
        {
            set
            {
                lock (m_lock)
                {
                    // Store the new release
                    release = value;

                    // Send it to the DSP
                    SendFloatMessage(4526, (float)release);
                }
            }
        }

        // The gate's Hold time
        public int Hold
        {
            set
            {
                lock (m_lock)
                {
                    // Store the new Hold
                    hold = value;

                    // Send it to the DSP
                    SendIntMessage(4522, hold);
                }
            }
        }

        // The gate's Hpf normalised cutoff frequency
        public double HpfFreqW0
        {
            set
            {
                lock (m_lock)
                {
                    // Store the new hpfFreqW0
                    hpfFreqW0 = value;

                    // Send it to the DSP
                    SendFloatMessage(4532, (float)hpfFreqW0);
                }
            }
        }

        // The gate's Lpf normalised cutoff frequency
        public double LpfFreqW0
        {
            set
            {
                lock (m_lock)
                {
                    // Store the new lpfFreqW0
                    lpfFreqW0 = value;

                    // Send it to the DSP
                    SendFloatMessage(4534, (float)lpfFreqW0);
                }
            }
        }

        public bool FiltIn
        {
            set
            {
                lock (m_lock)
                {
                    // Store the filter pos state
                    filtIn = value;

                    // Send it to the DSP
                    SendBoolMessage(4536, filtIn);
                }
            }
        }

        public bool DuckMode
        {
            set
            {
                lock (m_lock)
                {
                    // Store the duckMode
                    duckMode = value;

                    // Send it to the DSP
                    SendBoolMessage(4538, duckMode);
                }
            }
        }

        

        // Check whether the DSP has the expected settings
        public override bool Check(Connection connection)
        {
            return CheckBool(connection, 4505, "rack gate inState", inState) &&
                   CheckInt(connection, 4507, "rack gate input route", inputRoute) &&
                   CheckInt(connection, 4509, "rack gate sidechain route", GetSidechainSourceRoute()) &&
                   CheckUInt(connection, 4513, "rack gate gain write group", writeGroup) &&
                   CheckUInt(connection, 4511, "rack gate gain read group", readGroup) &&
                   CheckBool(connection, 4529, "rack gate peakMode", peakMode) &&
                   CheckFloat(connection, 4515, "rack gate threshold", (float)threshold) &&
                   CheckFloat(connection, 4519, "rack gate depth", (float)depth) &&
                   CheckFloat(connection, 4525, "rack gate attack", (float)attack) &&
                   CheckFloat(connection, 4527, "rack gate release", (float)release) &&
                   CheckInt(connection, 4523, "rack gate hold", hold) &&
                   CheckFloat(connection, 4533, "rack gate HPF normalised frequency", (float)hpfFreqW0) &&
                   CheckFloat(connection, 4535, "rack gate LPF normalised frequency", (float)lpfFreqW0) &&
                   CheckBool(connection, 4537, "rack gate filt in", filtIn) &&
                   CheckBool(connection, 4539, "rack gate duckMode", duckMode);
        }
    }
}
