/*
 * Models a transfer function analyser block with twelve input routes, two source indices
 * (reference and measurement), and a set of transfer-function and impulse-response settings. Each
 * property setter stores its value and sends a single-field message under the shared lock.
 * ResendMessages sends the whole state as one set-all message, and Check compares each value read
 * back over a connection with the local copy. Graph IDs divide two buffers. One has 960 values
 * holding coherence, magnitude and phase curves of 320 values each. The other has 323 values
 * holding a 320-value impulse response, a two-value display range and one meter value.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.AudioEngineLib;

namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// An object representing a Transfer Function Analyser (TFA) process block.
    /// This class is thread-protected for individual instances.
    /// </summary>
    public sealed class TfAnalyserProcess
        : MeteredProcessBlock, IGraphableProcessBlock, IInOutProcess
    {
        public const int NumLegs = 12;
        public const int MaxRefDelay = 192000;
        public const int NumTfValues = 320;
        public const int NumIrValues = 320;
        public const int NumIrDisplayRangeValues = 2;
        private const int referenceSource = 0;
        private const int measurementSource = 1;
        /// <summary>
        /// 960 = 3 × NumTfValues, so the coherence, magnitude and phase curves sit back to back in
        /// one buffer.
        /// </summary>
        private const int numTfMeterValues = 960;
        /// <summary>
        /// 323 = NumIrValues + NumIrDisplayRangeValues + 1: the impulse response, its two
        /// display-range values, then one meter value at the end.
        /// </summary>
        private const int numIrMeterValues = 323;
        private const int tfGraphObjectType = 40;
        private const int irObjectType = 41;

        // NOTE: do not change the order of the entries here! These values are used to
        // index into an array.
        public enum GraphType
        {
            TfCoherence = 0,
            TfMagDb = 1,
            TfPhaseDeg = 2,
            Ir = 3,
            IrDisplayRangeMs = 4,
        }

        public enum MeterType
        {
            IrPeakDelayMs = 0,
        }

        private IReadOnlyList<MeterGraphID> meterGraphIDList;
        private readonly uint[] inputRoutes = new uint[NumLegs];
        /// <summary>
        /// Index 0 holds the reference source and index 1 the measurement source, as selected by
        /// referenceSource and measurementSource.
        /// </summary>
        private readonly uint[] sources = new uint[2]; // 2 sources
        private bool play;
        private bool inState;
        private uint tfRefDelay;
        private uint tfFifoAveLength;
        private TfAnalyserFftLength irFftLength;
        private uint irFifoAveLength;
        private TfAnalyserIrDisplayMode irDisplay;
        private int irMeterCentreSample;
        private double irSamplesPerMeterValue;
        private float refMagThreshDb;
        private bool tfUsePolarAve;

        public TfAnalyserProcess(ISendsToConnections connections, int blockNum)
            : base(connections, blockNum, CreateMeterIds(blockNum))
        {
            this.MeterGraphIDList = CreateMeterGraphIds(blockNum);
            Init();
        }

        public override int NumOutputs { get { return NumLegs; } }

        public override int NumInputs { get { return NumLegs; } }

        /// <summary>
        /// Writing InState only changes the field. No message is sent, it is not in the set-all
        /// message, and Check does not compare it.
        /// </summary>
        public bool InState { get { return this.inState; } set { this.inState = value; } }

        private static List<MeterID> CreateMeterIds(int num)
        {
            // The only meter is the last value of this instance's 323-value block, so instance 0
            // gets index 322 and instance 2 gets (2 + 1) × 323 − 1 = 968.
            var meterID = new MeterID(irObjectType, (num+1) * numIrMeterValues - 1);
            return new List<MeterID>() { meterID };
        }

        public IReadOnlyList<MeterGraphID> MeterGraphIDList
        {
            get { return meterGraphIDList; }
            private set { meterGraphIDList = value; }
        }
        private static List<MeterGraphID> CreateMeterGraphIds(int num)
        {
            // The offsets 0, 320 and 640 place the three curves in consecutive 320-value ranges of
            // the 960-value buffer. The display range starts at 320, right after the impulse
            // response.
            MeterGraphID tfCoherenceMeterID = new MeterGraphID(tfGraphObjectType, num, numTfMeterValues, 0, NumTfValues);
            MeterGraphID tfMagdDbMeterID = new MeterGraphID(tfGraphObjectType, num, numTfMeterValues, NumTfValues, NumTfValues);
            MeterGraphID tfPhaseDegMeterID = new MeterGraphID(tfGraphObjectType, num, numTfMeterValues, 2 * NumTfValues, NumTfValues);
            MeterGraphID irMeterID = new MeterGraphID(irObjectType, num, numIrMeterValues, 0, NumIrValues);
            MeterGraphID irDisplayRangeMs = new MeterGraphID(irObjectType, num, numIrMeterValues, NumIrValues, NumIrDisplayRangeValues);
            // The list order must follow GraphType, because ToGraphIndex uses the enum value as
            // the index into this list.
            return new List<MeterGraphID> { tfCoherenceMeterID, tfMagdDbMeterID, tfPhaseDegMeterID, irMeterID, irDisplayRangeMs};

        }

        public override void Init()
        {
            for (int i = 0; i < inputRoutes.Length; i++)
                this.inputRoutes[i] = (uint)FixedRoutes.SILENCE;

            this.sources[0] = (uint) 0;
            this.sources[1] = (uint)1;
            this.tfUsePolarAve = false;
            this.tfRefDelay = 0;
            this.tfFifoAveLength = 1;
            this.irFifoAveLength = 1;
            this.irFftLength = (TfAnalyserFftLength)5;
            this.irDisplay = (TfAnalyserIrDisplayMode)0;
            this.irMeterCentreSample = 0;
            this.irSamplesPerMeterValue = 1;
            this.refMagThreshDb = -80;
            // Play starts true while the other flags start false. Init leaves inState unchanged.
            this.play = true;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (this.m_lock)
            {
                // The body holds number, used, tfUsePolarAve, play, 12 routes and 2 sources. Then
                // come tfRefDelay, tfFifoAveLength, irFifoAveLength, irFftLength, irDisplay and
                // irMeterCentreSample, followed by refMagThreshDb and finally
                // irSamplesPerMeterValue. This differs from the field declaration order, and
                // inState is not included.
                TxMessage msg = TxMessage.Allocate((int)NET_TX_RX_CODE.DSP_TF_ANALYSER_SET_ALL, TxMessage.METER_MSG_BODY_SIZE);
                msg.AddUInt((uint)this.Num);
                msg.AddBool(this.m_used);
                msg.AddBool(this.tfUsePolarAve);
                msg.AddBool(this.play);

                msg.AddUIntArray(this.inputRoutes);
                msg.AddUIntArray(this.sources);
                msg.AddUInt((uint)this.tfRefDelay);
                msg.AddUInt((uint)this.tfFifoAveLength);
                msg.AddUInt(this.irFifoAveLength);
                msg.AddInt((int)this.irFftLength);
                msg.AddInt((int)this.irDisplay);
                msg.AddInt(this.irMeterCentreSample);
                msg.AddFloat(this.refMagThreshDb);
                msg.AddDouble(this.irSamplesPerMeterValue);
                connectionsForResend.SendMessage(msg, false);
            }
        }

        public override void SetInputRoute(int input, int route)
        {
            lock (this.m_lock)
            {
                // Routes are stored as uint. The int-to-uint cast and the cast back in
                // GetInputRoute round-trip in the default unchecked context, so the getter returns
                // the int that was set.
                this.inputRoutes[input] = (uint)route;
                this.SendIntUIntMessage((int)NET_TX_RX_CODE.DSP_TF_ANALYSER_SET_INPUT_ROUTE, input, (uint)this.inputRoutes[input]);
            }
        }

        public override int GetInputRoute(int input)
        {
            lock (this.m_lock)
            {
                return (int)inputRoutes[input];
            }
        }

        public override int GetOutputSlot(int output)
        {
            // Twelve slots per instance, so output 4 of block 1 is start slot + 12 + 4 = + 16.
            return FixedRoutes.TF_ANALYSER_START_SLOT + this.Num * NumLegs + output;
        }

        public uint ReferenceSourceIndex
        {
            get => this.sources[referenceSource];
            set
            {
                // Storing and sending under m_lock keeps the sources array that ResendMessages
                // packs in step with what was last sent.
                lock (this.m_lock)
                {
                    this.sources[referenceSource] = value;
                    this.SendUIntMessage((int)NET_TX_RX_CODE.DSP_TF_ANALYSER_SET_REFERENCE_SOURCE, value);
                }
            }
        }

        public uint MeasurementSourceIndex
        {
            get => this.sources[measurementSource];
            set
            {
                lock (this.m_lock)
                {
                    this.sources[measurementSource] = value;
                    this.SendUIntMessage((int)NET_TX_RX_CODE.DSP_TF_ANALYSER_SET_MEASUREMENT_SOURCE, value);
                }
            }
        }

        public bool TfUsePolarAve
        {
            get => this.tfUsePolarAve;
            set
            {
                lock (this.m_lock)
                {
                    this.tfUsePolarAve = value;
                    this.SendBoolMessage((int)NET_TX_RX_CODE.DSP_TF_ANALYSER_SET_TF_USE_POLAR_AVE, value);
                }
            }
        }

        public uint TfRefDelay
        {
            get => this.tfRefDelay;
            set
            {
                lock (this.m_lock)
                {
                    this.tfRefDelay = value;
                    this.SendUIntMessage((int)NET_TX_RX_CODE.DSP_TF_ANALYSER_SET_TF_REF_DELAY, value);
                }
            }
        }

        public uint TfFifoAveLength
        {
            get => this.tfFifoAveLength;
            set
            {
                lock (this.m_lock)
                {
                    this.tfFifoAveLength = value;
                    this.SendUIntMessage((int)NET_TX_RX_CODE.DSP_TF_ANALYSER_SET_TF_FIFO_AVE_LENGTH, value);
                }
            }
        }
        
        public TfAnalyserFftLength IrFftLength
        {
            get => this.irFftLength;
            set
            {
                lock (this.m_lock)
                {
                    this.irFftLength = value;
                    this.SendIntMessage((int)NET_TX_RX_CODE.DSP_TF_ANALYSER_SET_IR_FFT_LENGTH, (int)value);
                }
            }
        }

        public uint IrFifoAveLength
        {
            get => this.irFifoAveLength;
            set
            {
                lock (this.m_lock)
                {
                    this.irFifoAveLength = value;
                    this.SendUIntMessage((int)NET_TX_RX_CODE.DSP_TF_ANALYSER_SET_IR_FIFO_AVE_LENGTH, value);
                }
            }
        }

        public TfAnalyserIrDisplayMode IrDisplay
        {
            get => this.irDisplay;
            set
            {
                lock (this.m_lock)
                {
                    this.irDisplay = value;
                    this.SendIntMessage((int)NET_TX_RX_CODE.DSP_TF_ANALYSER_SET_IR_DISPLAY, (int)value);
                }
            }
        }
        
        /// <summary>
        /// This is the only setting sent as a double, and Check reads it back with CheckDouble.
        /// </summary>
        public double IrSamplesPerMeterValue
        {
            get => this.irSamplesPerMeterValue;
            set
            {
                lock (this.m_lock)
                {
                    this.irSamplesPerMeterValue = value;
                    this.SendDoubleMessage((int)NET_TX_RX_CODE.DSP_TF_ANALYSER_SET_IR_SAMPLES_PER_METER_VALUE, value);
                }
            }
        }

        public int IrMeterCentreSample
        {
            get => this.irMeterCentreSample;
            set
            {
                lock (this.m_lock)
                {
                    this.irMeterCentreSample = value;
                    this.SendIntMessage((int)NET_TX_RX_CODE.DSP_TF_ANALYSER_SET_IR_METER_CENTRE_SAMPLE, value);
                }
            }
        }

        public float RefMagThreshDb
        {
            get => this.refMagThreshDb;
            set
            {
                lock (this.m_lock)
                {
                    this.refMagThreshDb = value;
                    this.SendFloatMessage((int)NET_TX_RX_CODE.DSP_TF_ANALYSER_SET_REF_MAG_THRESH_DB, value);
                }
            }
        }

        public bool Play
        {
            get => this.play;
            set
            {
                lock (this.m_lock)
                {
                    this.play = value;
                    this.SendBoolMessage((int)NET_TX_RX_CODE.DSP_TF_ANALYSER_SET_PLAY, value);
                }
            }
        }
        
        public void ResetTransferFunction()
        {
            // Reset commands carry no body and change no local field, so a resend does not repeat
            // them.
            lock (this.m_lock)
            {
                this.SendMessage((int)NET_TX_RX_CODE.DSP_TF_ANALYSER_RESET_TF);
            }
        }

        public void ResetImpulseResponse()
        {
            lock (this.m_lock)
            {
                this.SendMessage((int)NET_TX_RX_CODE.DSP_TF_ANALYSER_RESET_IR);
            }
        }

        public override bool Check(Connection connection)
        {
            bool state = CheckBool(connection, (int)NET_RX_CODE.DSP_TF_ANALYSER, "TFA used",                m_used);
            // &= keeps every comparison running after a mismatch, so one pass covers all twelve
            // routes and every setting.
            for (int i = 0; i < NumLegs; i++)
                state &= CheckSIntIntInt(connection, (int)NET_RX_CODE.DSP_TF_ANALYSER_INPUT_ROUTE,  "TFA inputRoute" + i,           i, i, (int)inputRoutes[i]);
            state &= CheckUInt(connection,  (int)NET_RX_CODE.DSP_TF_ANALYSER_REFERENCE_SOURCE,      "TFA refSource",            this.sources[referenceSource]);
            state &= CheckUInt(connection,  (int)NET_RX_CODE.DSP_TF_ANALYSER_MEASUREMENT_SOURCE,    "TFA measSource",           this.sources[measurementSource]);
            state &= CheckBool(connection,  (int)NET_RX_CODE.DSP_TF_ANALYSER_TF_USE_POLAR_AVE,      "TFA tfUsePolarAve",        this.tfUsePolarAve);
            state &= CheckUInt(connection,  (int)NET_RX_CODE.DSP_TF_ANALYSER_TF_REF_DELAY,          "TFA tfRefDelay",           this.tfRefDelay);
            state &= CheckUInt(connection,  (int)NET_RX_CODE.DSP_TF_ANALYSER_TF_FIFO_AVE_LENGTH,    "TFA tfFifoAveLen",         this.tfFifoAveLength);
            state &= CheckInt(connection,   (int)NET_RX_CODE.DSP_TF_ANALYSER_IR_FFT_LENGTH,         "TFA irFftLen",             (int)this.irFftLength);
            state &= CheckUInt(connection,  (int)NET_RX_CODE.DSP_TF_ANALYSER_IR_FIFO_AVE_LENGTH,    "TFA irFifoAveLen",         this.irFifoAveLength);
            state &= CheckInt(connection,   (int)NET_RX_CODE.DSP_TF_ANALYSER_IR_DISPLAY,            "TFA irDisplay",            (int)this.irDisplay);
            state &= CheckInt(connection,   (int)NET_RX_CODE.DSP_TF_ANALYSER_IR_METER_CENTRE_SAMPLE, "TFA irMeterCentreSample", this.irMeterCentreSample);
            state &= CheckFloat(connection, (int)NET_RX_CODE.DSP_TF_ANALYSER_REF_MAG_THRESH_DB,       "TFA refMagThresh",          this.refMagThreshDb);
            state &= CheckDouble(connection,(int)NET_RX_CODE.DSP_TF_ANALYSER_IR_SAMPLES_PER_METER_VALUE, "TFA irSamplesPerMeterValue", this.irSamplesPerMeterValue);
            state &= CheckBool(connection,  (int)NET_RX_CODE.DSP_TF_ANALYSER_PLAY,                  "TFA play",                 this.play);
            return state;
        }
    }

    public static class TransferFunctionAnalyserProcessEx
    {
        /// <summary>
        /// Returns 0 for IrPeakDelayMs, which is the position of the only meter in the list
        /// CreateMeterIds returns.
        /// </summary>
        public static int ToMeterIndex(this TfAnalyserProcess.MeterType type)
        {
            return (int)type;
        }

        /// <summary>
        /// The result indexes the list from CreateMeterGraphIds, so Ir = 3 picks the fourth graph
        /// ID.
        /// </summary>
        public static int ToGraphIndex(this TfAnalyserProcess.GraphType type)
        {
            return (int)type;
        }
    }
}
