/*
 * Adds two delay settings to a mono process block, in-state and delay samples. Each setter updates
 * its field and sends it to the engine under the shared lock. Subclasses supply the message codes
 * and may override MinDelaySamples and MaxDelaySamples, which both default to 0 here.
 */
namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// An object representing a delay process block.
    /// </summary>
    public abstract class DelayProcess
        : MonoProcessBlock, IInOutProcess
    {
        private readonly int _setInStateMsgCode;
        private readonly int _setDelaySamplesMsgCode;

        protected bool m_inState;
        protected uint m_delaySamples;

        protected DelayProcess(
            ISendsToConnections connections,
            int num,
            int setInputRouteMsgCode,
            int setInStateMsgCode,
            int setDelaySamplesMsgCode,
            int outputStartSlot)
            : base(
                connections, 
                num,
                setInputRouteMsgCode, 
                outputStartSlot)
        {
            this._setInStateMsgCode = setInStateMsgCode;
            this._setDelaySamplesMsgCode = setDelaySamplesMsgCode;
        }

        /// <summary>
        /// Both bounds are only reported here: the DelaySamples setter sends whatever value it is
        /// given without comparing it to them.
        /// </summary>
        public virtual uint MinDelaySamples { get { return 0; } }
        public virtual uint MaxDelaySamples { get { return 0; } }

        #region Properties

        public bool InState
        {
            get => this.m_inState;
            set 
            {
                // Storing and sending inside one lock means that, when two threads set the value
                // at once, the last value sent is also the one stored, and a resend never sees a
                // half-applied change.
                lock (this.m_lock)
                {
                    this.m_inState = value;
                    this.SendBoolMessage(this._setInStateMsgCode, this.m_inState);
                }
            }
        }

        public uint DelaySamples
        {
            get => this.m_delaySamples;
            set
            {
                lock (this.m_lock)
                {
                    this.m_delaySamples = value;
                    this.SendUIntMessage(this._setDelaySamplesMsgCode, this.m_delaySamples);
                }
            }
        }

        #endregion
    }
}
