/*
 * Completes a delay process block by holding the read-back message codes and an id string, so a
 * concrete subclass only supplies its codes and an output start slot. Init resets the delay state,
 * and ResendMessages pushes the whole state as one set-all message. Check compares each value read
 * back over a connection with the local copy.
 */
namespace PRIRORA.AudioEngineLib
{
    public abstract class BasicDelayProcess 
        : DelayProcess
    {
        private readonly string _idString;

        private readonly int _initMsgCode;

        private readonly int _getUsedMsgCode;
        private readonly int _getInputRouteMsgCode;
        private readonly int _getInStateMsgCode;
        private readonly int _getDelaySamplesMsgCode;

        protected BasicDelayProcess(
            ISendsToConnections connections,
            int num,
            string idString,

            int initMsgCode,

            int getUsedMsgCode,

            int setInputRouteMsgCode,
            int getInputRouteMsgCode,

            int setInStateMsgCode,
            int getInStateMsgCode,

            int setDelaySamplesMsgCode,
            int getDelaySamplesMsgCode,

            int outputStartSlot
            )
             : base(
                connections,
                num,
                setInputRouteMsgCode,
                setInStateMsgCode,
                setDelaySamplesMsgCode,
                outputStartSlot)
        {
            this._idString = idString;

            this._initMsgCode = initMsgCode;

            this._getUsedMsgCode = getUsedMsgCode;
            this._getInputRouteMsgCode = getInputRouteMsgCode;
            this._getInStateMsgCode = getInStateMsgCode;
            this._getDelaySamplesMsgCode = getDelaySamplesMsgCode;

            // Init runs after both base constructors have stored their codes, so each instance
            // starts with m_inState false, silence routed in and zero delay samples.
            Init();
        }

        public sealed override void Init()
        {
            this.m_inState = false;
            this.m_inputRoute = FixedRoutes.SILENCE;
            this.m_delaySamples = 0;
        }

        public sealed override void ResendMessages(ISendsToConnections connectionsForResend)
        {
            // The lock is the same one the DelayProcess setters take, so the five values go out as
            // one snapshot that a concurrent setter cannot change halfway through.
            lock (this.m_lock)
            {
                // Fields are added in a fixed order: number, used flag, in-state, input route,
                // delay samples. Nothing in the body names them, so this order is part of the
                // message format.
                TxMessage msg = TxMessage.Allocate(this._initMsgCode, TxMessage.METER_MSG_BODY_SIZE);
                msg.AddUInt((uint)this.Num);
                msg.AddBool(this.m_used);
                msg.AddBool(this.m_inState);
                msg.AddUInt((uint)this.m_inputRoute);
                msg.AddUInt(this.m_delaySamples);

                connectionsForResend.SendMessage(msg, false);
            }
        }

        public sealed override bool Check(Connection connection)
        {
            // On bool, &= does not short-circuit, so every comparison runs even after a mismatch.
            // The id string prefixes each label, giving for example "Long inState" or "Short
            // delaySamples".
            bool state = CheckBool(connection, this._getUsedMsgCode, 
                this._idString + " used",               this.m_used);
            state &= CheckBool(connection, this._getInStateMsgCode, 
                this._idString + " inState",            this.m_inState);
            state &= CheckUInt(connection, this._getInputRouteMsgCode,
                this._idString + " inputRoute",         (uint)this.m_inputRoute);
            state &= CheckUInt(connection, this._getDelaySamplesMsgCode, 
                this._idString + " delaySamples",       this.m_delaySamples);
            return state;
        }
    }
}
