/*
 * Holds the shared state of a stereo format stage: input switch, left inversion, mono fold-down
 * with source and target legs, and left/right swap. Each change is mirrored to the connections.
 * Derived classes supply the six message codes at construction. Each property setter stores its
 * value and sends it with the matching code inside m_lock, so the stored value and the sent
 * message change together. Getters read the fields without taking the lock.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
    public abstract class FormatMonitoringProcess : ProcessBlock, IInOutProcess
    {
        /// <summary>
        /// Which setter uses which code is decided purely by argument position, so swapping two
        /// arguments silently swaps their messages.
        /// </summary>
        protected FormatMonitoringProcess(ISendsToConnections connections, int num,
            int setInStateMsgCode, int setInvertLeftMsgCode, int setMonoStateMsgCode,
            int setMonoFromMsgCode, int setMonoToMsgCode, int setLeftRightReverseMsgCode)
            : base(connections, num)
        {
            _setInStateMsgCode = setInStateMsgCode;
            _setInvertLeftMsgCode = setInvertLeftMsgCode;
            _setMonoStateMsgCode = setMonoStateMsgCode;
            _setMonoFromMsgCode = setMonoFromMsgCode;
            _setMonoToMsgCode = setMonoToMsgCode;
            _setLeftRightReverseMsgCode = setLeftRightReverseMsgCode;

        }

        /// <summary>
        /// Only assigns fields and sends no messages. m_monoFrom and m_monoTo start at the raw
        /// value 2, which the MonoFrom and MonoTo getters cast to StereoMonitoringLegChoice.
        /// </summary>
        public override void Init()
        {
            m_invertLeft = false;
            m_MonoState = false;
            m_monoFrom = 2;
            m_monoTo = 2;
            m_leftRightReverse = false;
        }

        public bool InState
        {
            get => m_inState;

            set
            {
                lock (m_lock)
                {
                    m_inState = value;
                    SendBoolMessage(_setInStateMsgCode, m_inState);
                }
            }
        }

        public bool InvertLeft
        {
            get => m_invertLeft;

            set
            {
                lock (m_lock)
                {
                    m_invertLeft = value;
                    SendBoolMessage(_setInvertLeftMsgCode, m_invertLeft);
                }
            }
        }

        public bool MonoState
        {
            get => m_MonoState;
            set
            {
                lock (m_lock)
                {
                    m_MonoState = value;
                    SendBoolMessage(_setMonoStateMsgCode, m_MonoState);
                }
            }
        }

        /// <summary>
        /// Stored as uint and cast in both directions, so any enum value, including one with no
        /// named member, passes through unchecked.
        /// </summary>
        public StereoMonitoringLegChoice MonoFrom
        {
            get => (StereoMonitoringLegChoice)m_monoFrom;
            set
            {
                lock (m_lock)
                {
                    m_monoFrom = (uint)value;
                    SendUIntMessage(_setMonoFromMsgCode, m_monoFrom);
                }
            }
        }

        public StereoMonitoringLegChoice MonoTo
        {
            get => (StereoMonitoringLegChoice)m_monoTo;
            set
            {
                lock (m_lock)
                {
                    m_monoTo = (uint)value;
                    SendUIntMessage(_setMonoToMsgCode, m_monoTo);
                }
            }
        }

        public bool LeftRightReverse
        {
            get => m_leftRightReverse;
            set
            {
                lock (m_lock)
                {
                    m_leftRightReverse = value;
                    SendBoolMessage(_setLeftRightReverseMsgCode, m_leftRightReverse);
                }
            }
        }


        private bool m_inState;

        private bool m_invertLeft;
        private bool m_MonoState;
        /// <summary>
        /// The mono legs are kept as raw uint values because they are sent with SendUIntMessage.
        /// </summary>
        private uint m_monoFrom;
        private uint m_monoTo;
        private bool m_leftRightReverse;

        /// <summary>
        /// These are fixed for the object's lifetime, so a given instance always sends each setting
        /// with the same code.
        /// </summary>
        private readonly int _setInStateMsgCode;
        private readonly int _setInvertLeftMsgCode;
        private readonly int _setMonoStateMsgCode;
        private readonly int _setMonoFromMsgCode;
        private readonly int _setMonoToMsgCode;
        private readonly int _setLeftRightReverseMsgCode;
    }

}
