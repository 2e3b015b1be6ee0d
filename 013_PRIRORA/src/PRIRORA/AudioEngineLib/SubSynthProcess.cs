/*
 * Holds the settings of one sub synth block: an in/out flag, an input route, four bands each with
 * a gain and low and high frequencies, plus a sub gain and an LF boost. Setters change a field
 * under m_lock and then send a message carrying that value, and the band setters also carry the
 * band index. ResendMessages sends everything as one STATE message, and Check compares each value,
 * band by band, with the connection. Init, called by the constructor, restores the band
 * frequencies from the public default tables. Each block has one meter per band.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static PRIRORA.AudioEngineLib.SubSynthTxMessageHandler;

namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Represents a ProcessBlock for a Sub Synth
    /// </summary>
    public sealed class SubSynthProcess : MeteredProcessBlock, IInOutProcess
    {
        public const int NumBands = 4;
        #region Fields
        private int inputRoute;
        private bool inState;
        /// <summary>
        /// Indexed by band from 0 to NumBands-1; the band setters throw for any other index.
        /// </summary>
        private readonly float[] bandgains = new float[NumBands];
        public static readonly float[] DefaultLowFreqs =
        {
            24.0f, 36.0f, 56.0f, 88.0f
        };
        /// <summary>
        /// ToArray makes a copy, so SetLowFreqHz never alters DefaultLowFreqs and Init can restore
        /// from it.
        /// </summary>
        private readonly float[] lowFreqs = DefaultLowFreqs.ToArray(); // allow for changing default in future
        /// <summary>
        /// Each band's high default equals the next band's low default (36, 56, 88), so the default
        /// bands meet edge to edge from 24 to 114 Hz.
        /// </summary>
        public static readonly float[] DefaultHighFreqs =
        {
            36.0f, 56.0f, 88.0f, 114.0f
        };
        private readonly float[] highFreqs = DefaultHighFreqs.ToArray(); // allow for changing default in future
        private float subgain;
        private float lfboost;
        #endregion Fields

        #region Constructors
        public SubSynthProcess(ISendsToConnections connections, int num) :
            base(connections, num, CreateMeterIds(num))
        {
            Init();
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Block n gets NumBands consecutive SUB_SYNTH IDs starting at n*4, one per band, so block
        /// 1 gets 4 to 7.
        /// </summary>
        private static List<MeterID> CreateMeterIds(int moduleNum)
        {
            return Enumerable.Range(moduleNum * NumBands, NumBands)
                    .Select(e => new MeterID(MeterID.DetectorTypes.SUB_SYNTH, e))
                    .ToList();
        }
        #endregion Methods

        #region Properties
        public override int NumInputs => 1;
        public override int NumOutputs => 1;

        public override void Init()
        {
            inState = false;
            inputRoute = FixedRoutes.SILENCE;

            // Copies element by element into the existing arrays rather than replacing them, since
            // the array fields are readonly.
            for (int i = 0; i < NumBands; i++)
            {
                bandgains[i] = 0.0f;
                lowFreqs[i] = DefaultLowFreqs[i];
                highFreqs[i] = DefaultHighFreqs[i];
            }
            // Sub gain starts at 1.0, while band gains and LF boost start at 0.
            subgain = 1.0f;
            lfboost = 0.0f;
        }

        public override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                TxMessage msg = TxMessage.Allocate(TxMessageID.STATE, 128);
                msg.AddUInt((uint)Num);
                msg.AddBool(m_used);
                msg.AddBool(inState);
                msg.AddUInt((uint)inputRoute);
                // The three per-band arrays go as arrays of NumBands floats, and their order here
                // is part of the STATE layout.
                msg.AddFloatArray(bandgains);
                msg.AddFloatArray(lowFreqs);
                msg.AddFloatArray(highFreqs);
                msg.AddFloat(subgain);
                msg.AddFloat(lfboost);
                connectionsForResend.SendMessage(msg, false);
            }
        }

        /// <summary>
        /// The block has a single input, so the index is neither stored nor sent.
        /// </summary>
        public override void SetInputRoute(int input, int route)
        {
            lock (m_lock)
            {
                inputRoute = route;
                SendIntMessage(TxMessageID.INPUT_ROUTE, inputRoute);
            }
        }

        public override int GetInputRoute(int input)
        {
            lock (m_lock)
            {
                return inputRoute;
            }
        }

        /// <summary>
        /// With one output per block, the slot is the start slot plus the block number for any
        /// output index.
        /// </summary>
        public override int GetOutputSlot(int output)
        {
            return FixedRoutes.SUB_SYNTH_START_SLOT + Num;
        }

        public bool InState
        {
            get { return inState; }
            set
            {
                lock (m_lock)
                {
                    inState = value;
                    SendBoolMessage(TxMessageID.IN_STATE, inState);
                }
            }
        }

        public void SetBandGain(int bandIndex, float value)
        {
            lock (m_lock)
            {
                bandgains[bandIndex] = value;
                SendIntFloatMessage(TxMessageID.BAND_GAIN, bandIndex, bandgains[bandIndex]);
            }
        }
        public void SetLowFreqHz(int bandIndex, float value)
        {
            lock (m_lock)
            {
                lowFreqs[bandIndex] = value;
                SendIntFloatMessage(TxMessageID.LOW_FREQ, bandIndex, lowFreqs[bandIndex]);
            }
        }
        public void SetHighFreqHz(int bandIndex, float value)
        {
            lock (m_lock)
            {
                highFreqs[bandIndex] = value;
                SendIntFloatMessage(TxMessageID.HIGH_FREQ, bandIndex, highFreqs[bandIndex]);
            }
        }
        /// <summary>
        /// Write-only; the stored values are read back only by ResendMessages and Check.
        /// </summary>
        public float SubGain { set { lock (m_lock) { subgain = value; SendFloatMessage(TxMessageID.SUB_GAIN, subgain); } } }
        public float LfBoostDb { set { lock (m_lock) { lfboost = value; SendFloatMessage(TxMessageID.LF_BOOST, lfboost); } } }

        public override bool Check(Connection connection)
        {
            var status1 = CheckBool(connection, (int)RxMessageID.USED, "Sub Synth used", m_used);
            var status2 = CheckBool(connection, (int)RxMessageID.IN_STATE, "Sub Synth inState", inState);
            var status3 = CheckUInt(connection, (int)RxMessageID.INPUT_ROUTE, "Sub Synth input route", (uint)inputRoute);

            // Starts true and is ANDed with each band result. The check call sits before && so it
            // runs for every band even after an earlier failure.
            var status4 = true;
            for (int i = 0; i < NumBands; i++)
            {
                var bandx = "Sub Synth band " + i.ToString();
                status4 = CheckSIntIntFloat(
                    connection, (int)RxMessageID.BAND_GAIN, bandx + " gain", i, i, bandgains[i]) && status4;
                status4 = CheckSIntIntFloat(
                    connection, (int)RxMessageID.LOW_FREQ, bandx + " low freq", i, i, lowFreqs[i]) && status4;
                status4 = CheckSIntIntFloat(
                    connection, (int)RxMessageID.HIGH_FREQ, bandx + " high freq", i, i, highFreqs[i]) && status4;
            }

            var status5 = CheckFloat(
                connection, (int)RxMessageID.SUB_GAIN, "Sub Synth sub gain", subgain);
            var status6 = CheckFloat(
                connection, (int)RxMessageID.LF_BOOST, "Sub Synth LF boost", lfboost);
            return status1 && status2 && status3 && status4 && status5 && status6;
        }
        #endregion Properties
    }
}
