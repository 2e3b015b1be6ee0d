/*
 * Holds the settings of one single-input, single-output Blitzer block and mirrors each change to
 * the connection: gains, ratio, attack, release, saturation, a high-pass and a bell filter, dry
 * trim, wet mix, and its read and write groups. Every property setter stores its value and sends
 * one message while holding m_lock, so a full-state resend under the same lock sees either the old
 * or the new value. ResendMessages sends the whole state, and Check compares each field against
 * the connection. Each block owns three meters, one per MeterType.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
	public sealed class BlitzerProcess : MeteredProcessBlock, IInOutProcess, IFormattableProcess
	{
        /// <summary>
        /// This is the meter order within a block; each enum value is the offset from the block's
        /// first meter index.
        /// </summary>
        public enum MeterType
        {
            CompGain,
            AttackMod,
            Saturation
        }

		/// <summary>
		/// Each setting has a message ID followed by its check ID one higher. BlitzerMessage
		/// carries the full state, and BlitzerUsedCheck covers the used flag.
		/// </summary>
		const int BlitzerMessage = 9900;
		const int BlitzerUsedCheck = 9903;
		const int BlitzerInStateMessage = 9904;
		const int BlitzerInStateCheck = 9905;
		const int BlitzerInputRouteMessage = 9906;
		const int BlitzerInputRouteCheck = 9907;
		const int BlitzerReadGroup = 9908;
		const int BlitzerReadGroupCheck = 9909;
		const int BlitzerWriteGroup = 9910;
		const int BlitzerWriteGroupCheck = 9911;
		const int BlitzerInputGain = 9912;
		const int BlitzerInputGainCheck = 9913;
		const int BlitzerOutputGain = 9914;
		const int BlitzerOutputGainCheck = 9915;
		const int BlitzerRatio = 9916;
		const int BlitzerRatioCheck = 9917;
		const int BlitzerAttack = 9918;
		const int BlitzerAttackCheck = 9919;
		const int BlitzerRelease = 9920;
		const int BlitzerReleaseCheck = 9921;
		const int BlitzerAttackMod = 9922;
		const int BlitzerAttackModCheck = 9923;
		const int BlitzerSaturation = 9924;
		const int BlitzerSaturationCheck = 9925;
		const int BlitzerHpfFreq = 9926;
		const int BlitzerHpfFreqCheck = 9927;
		const int BlitzerBellFreq = 9928;
		const int BlitzerBellFreqCheck = 9929;
		const int BlitzerBellGain = 9930;
		const int BlitzerBellGainCheck = 9931;
		const int BlitzerBellQ = 9932;
		const int BlitzerBellQCheck = 9933;
		const int BlitzerDryTrim = 9934;
		const int BlitzerDryTrimCheck = 9935;
		const int BlitzerWetMix = 9936;
		const int BlitzerWetMixCheck = 9937;

		/// <summary>
		/// The count of three meters per block comes from the last MeterType, so a meter appended
		/// to the enum raises the count and shifts the indexes of every later block.
		/// </summary>
		static int meterCount = (int)MeterType.Saturation + 1;

		/// <summary>
		/// Gives a meter's offset within a block; for example, Saturation is 2. Adding meterCount
		/// times the block number gives the global index.
		/// </summary>
		public static int GetMeterIndex(MeterType type) => (int)type;

        /// <summary>
        /// Block 2 gets indexes 6, 7 and 8 for CompGain, AttackMod and Saturation.
        /// </summary>
        static List<MeterID> CreateMeterIds(int blockNum) => Enumerable.Range(meterCount * blockNum, meterCount)
                .Select(index => new MeterID((int)CommonMeters.BlitzerMeter, index))
                .ToList();

        /// <summary>
        /// With one input and one output, SetInputRoute ignores its index and GetOutputSlot gives
        /// one slot per block.
        /// </summary>
        public override int NumInputs => 1;

		public override int NumOutputs => 1;

		/// <summary>
		/// The unit suffixes in the names (Db, Ms, Hz, Percent) are the units the values are stored
		/// and sent in. The setters send whatever value they get without any range test.
		/// </summary>
		bool inState;
		uint inputRoute;
		uint readGroup;
		uint writeGroup;
		BlitzerNominalRatio ratio;
		float inputGainDb;
		float outputGainDb;
		float attackMs;
		float releaseMs;
		float attackModPercent;
		float saturationPercent;
		float hpfFreqHz;
		float bellFreqHz;
		float bellGainDb;
		float bellQ;
		float dryTrimDb;
		float wetMixPercent;

        /// <summary>
        /// Builds the three meter IDs for this block, then Init sets the defaults.
        /// </summary>
        public BlitzerProcess(ISendsToConnections connections, int blockNum) 
            : base(connections, blockNum, CreateMeterIds(blockNum)) => Init();

        /// <summary>
        /// The read and write groups start at the block's own number, so each block begins in a
        /// group of its own. Init sends nothing; ResendMessages pushes the whole state.
        /// </summary>
        public override void Init()
		{
			inState = false;
			inputRoute = (uint)FixedRoutes.SILENCE;
			readGroup = (uint)Num;
			writeGroup = (uint)Num;
			inputGainDb = 0;
			outputGainDb = 0;
			attackMs = 1;
			releaseMs = 100;
			attackModPercent = 0;
			saturationPercent = 0;
			hpfFreqHz = 10;
			bellFreqHz = 1000;
			bellGainDb = 0;
			bellQ = 1;
			dryTrimDb = 0;
			wetMixPercent = 0;
		}

		public override void ResendMessages(ISendsToConnections connectionsForResend)
		{
			lock (m_lock)
			{
				// The field order is the message layout: number, used, in state, route, read and
				// write groups, ratio as uint, then the twelve float settings in declaration
				// order.
				TxMessage msg = TxMessage.Allocate(BlitzerMessage, 128);
				msg.AddUInt((uint)Num);
				msg.AddBool(m_used);
				msg.AddBool(inState);
				msg.AddUInt(inputRoute);
				msg.AddUInt(readGroup);
				msg.AddUInt(writeGroup);
				msg.AddUInt((uint)ratio);
				msg.AddFloat(inputGainDb);
				msg.AddFloat(outputGainDb);
				msg.AddFloat(attackMs);
				msg.AddFloat(releaseMs);
				msg.AddFloat(attackModPercent);
				msg.AddFloat(saturationPercent);
				msg.AddFloat(hpfFreqHz);
				msg.AddFloat(bellFreqHz);
				msg.AddFloat(bellGainDb);
				msg.AddFloat(bellQ);
				msg.AddFloat(dryTrimDb);
				msg.AddFloat(wetMixPercent);
				connectionsForResend.SendMessage(msg, false);
			}
		}

		/// <summary>
		/// The input index is ignored because the block has one input, and the route is sent alone
		/// with no index.
		/// </summary>
		public override void SetInputRoute(int input, int route)
		{
			lock (m_lock)
			{
				inputRoute = (uint)route;
				SendUIntMessage(BlitzerInputRouteMessage, inputRoute);
			}
		}

		public override int GetInputRoute(int input)
		{
			lock (m_lock)
			{
				return (int)inputRoute;
			}
		}

		/// <summary>
		/// With one output per block, block 4's slot is BLITZER_START_SLOT + 4, whatever output is
		/// asked for.
		/// </summary>
		public override int GetOutputSlot(int output)
		{
			return FixedRoutes.BLITZER_START_SLOT + (Num * NumOutputs) + output;
		}

        public bool InState
        {
            get => inState;

            set
            {
                lock (m_lock)
                {
                    inState = value;
                    SendBoolMessage(BlitzerInStateMessage, value);
                }
            }
        }

        /// <summary>
        /// The read and write groups are separate values, each sent with its own message ID, so a
        /// block can read from one group and write to another.
        /// </summary>
        public uint ReadGroup
        {
            get => readGroup;

            set
            {
                lock (m_lock)
                {
                    readGroup = value;
                    SendUIntMessage(BlitzerReadGroup, value);
                }
            }
        }

        public uint WriteGroup
        {
            get => writeGroup;

            set
            {
                lock (m_lock)
                {
                    writeGroup = value;
                    SendUIntMessage(BlitzerWriteGroup, value);
                }
            }
        }

        /// <summary>
        /// Sent as the underlying value of the enum cast to uint, and compared the same way in
        /// Check.
        /// </summary>
        public BlitzerNominalRatio Ratio
        {
            get => ratio;

            set
            {
                lock (m_lock)
                {
                    ratio = value;
                    SendUIntMessage(BlitzerRatio, (uint)value);
                }
            }
        }

        /// <summary>
        /// This property and the float properties below it share one pattern: store the value, then
        /// send it with that setting's own message ID, both inside m_lock.
        /// </summary>
        public float InputGainDb
        {
            get => inputGainDb;

            set
            {
                lock (m_lock)
                {
                    inputGainDb = value;
                    SendFloatMessage(BlitzerInputGain, value);
                }
            }
        }

        public float OutputGainDb
        {
            get => outputGainDb;

            set
            {
                lock (m_lock)
                {
                    outputGainDb = value;
                    SendFloatMessage(BlitzerOutputGain, value);
                }
            }
        }

        public float AttackMs
        {
            get => attackMs;

            set
            {
                lock (m_lock)
                {
                    attackMs = value;
                    SendFloatMessage(BlitzerAttack, value);
                }
            }
        }

        public float ReleaseMs
        {
            get => releaseMs;

            set
            {
                lock (m_lock)
                {
                    releaseMs = value;
                    SendFloatMessage(BlitzerRelease, value);
                }
            }
        }

        /// <summary>
        /// Uses the BlitzerAttackMod message ID. The field and the check label use the shorter
        /// attackMod name.
        /// </summary>
        public float AttackModificationPercent
        {
            get => attackModPercent;

            set
            {
                lock (m_lock)
                {
                    attackModPercent = value;
                    SendFloatMessage(BlitzerAttackMod, value);
                }
            }
        }

        public float SaturationPercent
        {
            get => saturationPercent;

            set
            {
                lock (m_lock)
                {
                    saturationPercent = value;
                    SendFloatMessage(BlitzerSaturation, value);
                }
            }
        }

        public float HpfFreqHz
        {
            get => hpfFreqHz;

            set
            {
                lock (m_lock)
                {
                    hpfFreqHz = value;
                    SendFloatMessage(BlitzerHpfFreq, value);
                }
            }
        }

        public float BellFreqHz
        {
            get => bellFreqHz;

            set
            {
                lock (m_lock)
                {
                    bellFreqHz = value;
                    SendFloatMessage(BlitzerBellFreq, value);
                }
            }
        }

        public float BellGainDb
        {
            get => bellGainDb;

            set
            {
                lock (m_lock)
                {
                    bellGainDb = value;
                    SendFloatMessage(BlitzerBellGain, value);
                }
            }
        }

        public float BellQ
        {
            get => bellQ;

            set
            {
                lock (m_lock)
                {
                    bellQ = value;
                    SendFloatMessage(BlitzerBellQ, value);
                }
            }
        }

        public float DryTrimDb
        {
            get => dryTrimDb;

            set
            {
                lock (m_lock)
                {
                    dryTrimDb = value;
                    SendFloatMessage(BlitzerDryTrim, value);
                }
            }
        }

        public float WetMixPercent
        {
            get => wetMixPercent;

            set
            {
                lock (m_lock)
                {
                    wetMixPercent = value;
                    SendFloatMessage(BlitzerWetMix, value);
                }
            }
        }

        /// <summary>
        /// Each check is evaluated before &amp;&amp; same, so all eighteen values are compared even
        /// after a mismatch. The result is true only if every one matches.
        /// </summary>
        public override bool Check(Connection connection)
        {
            bool same = CheckBool(connection, BlitzerUsedCheck, "Blitzer used", m_used);
            same = CheckBool(connection, BlitzerInStateCheck, "Blitzer inState", inState) && same;
            same = CheckUInt(connection, BlitzerInputRouteCheck, "Blitzer inputRoute", inputRoute) && same;
            same = CheckUInt(connection, BlitzerReadGroupCheck, "Blitzer readGroup", readGroup) && same;
            same = CheckUInt(connection, BlitzerWriteGroupCheck, "Blitzer writeGroup", writeGroup) && same;
            same = CheckUInt(connection, BlitzerRatioCheck, "Blitzer ratio", (uint)ratio) && same;
            same = CheckFloat(connection, BlitzerInputGainCheck, "Blitzer inputGain", inputGainDb) && same;
            same = CheckFloat(connection, BlitzerOutputGainCheck, "Blitzer outputGain", outputGainDb) && same;
            same = CheckFloat(connection, BlitzerAttackCheck, "Blitzer attack", attackMs) && same;
            same = CheckFloat(connection, BlitzerReleaseCheck, "Blitzer release", releaseMs) && same;
            same = CheckFloat(connection, BlitzerAttackModCheck, "Blitzer attackMod", attackModPercent) && same;
            same = CheckFloat(connection, BlitzerSaturationCheck, "Blitzer saturation", saturationPercent) && same;
            same = CheckFloat(connection, BlitzerHpfFreqCheck, "Blitzer hpfFreq", hpfFreqHz) && same;
            same = CheckFloat(connection, BlitzerBellFreqCheck, "Blitzer bellFreq", bellFreqHz) && same;
            same = CheckFloat(connection, BlitzerBellGainCheck, "Blitzer bellGain", bellGainDb) && same;
            same = CheckFloat(connection, BlitzerBellQCheck, "Blitzer bellQ", bellQ) && same;
            same = CheckFloat(connection, BlitzerDryTrimCheck, "Blitzer dryTrim", dryTrimDb) && same;
            same = CheckFloat(connection, BlitzerWetMixCheck, "Blitzer wetMix", wetMixPercent) && same;

            return same;
        }
    }
}
