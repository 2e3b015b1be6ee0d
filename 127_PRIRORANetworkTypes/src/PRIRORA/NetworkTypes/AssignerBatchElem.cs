using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib.MemoryPool;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// One entry of an AssignerBatchSend. Every subclass is listed both as a KnownType and as a
    /// ProtoInclude with its own tag, or it cannot be sent through this base type.
    /// </summary>
    [DataContract]
    [ProtoContract]
    [KnownType(typeof(CreateProxyControlBatchElem))]
    [KnownType(typeof(EpireProxyControlBatchElem))]
    [KnownType(typeof(ReturnExpiredFunctionHandleBatchElem))]
    [KnownType(typeof(ReturnProxyDisplayBatchElem))]
    [KnownType(typeof(ReturnProxyPrepareAndControlInfoBatchElem))]
    [KnownType(typeof(ReturnNewFunctionAddedElem))]
    [KnownType(typeof(SendProxyInputBatchElem))]
    [KnownType(typeof(MakeAssignmentBatchElem))]
    [ProtoInclude(100, typeof(CreateProxyControlBatchElem))]
    [ProtoInclude(101, typeof(EpireProxyControlBatchElem))]
    [ProtoInclude(102, typeof(ReturnExpiredFunctionHandleBatchElem))]
    [ProtoInclude(103, typeof(ReturnProxyDisplayBatchElem))]
    [ProtoInclude(104, typeof(ReturnProxyPrepareAndControlInfoBatchElem))]
    [ProtoInclude(105, typeof(ReturnNewFunctionAddedElem))]
    [ProtoInclude(106, typeof(SendProxyInputBatchElem))]
    [ProtoInclude(107, typeof(MakeAssignmentBatchElem))]
    public abstract class AssignerBatchElem
    {
        /// <summary>
        /// Tick count (ms) when the element was queued for sending; 0 when it was not stamped.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public long AddTime { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public int SequenceNo { get; set; }
    }

    /// <summary>
    /// Client to service: create a proxy control for the function.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class CreateProxyControlBatchElem : AssignerBatchElem
    {
        public CreateProxyControlBatchElem()
        {
        }

        public CreateProxyControlBatchElem(int functionHandle, FunctionId functionId)
        {
            FunctionHandle = functionHandle;
            FunctionId = functionId;
        }

        [DataMember]
        [ProtoMember(1)]
        public int FunctionHandle { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public FunctionId FunctionId { get; set; }
    }

    /// <summary>
    /// Client to service: expire the proxy control of the function.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class EpireProxyControlBatchElem : AssignerBatchElem
    {
        public EpireProxyControlBatchElem()
        {
        }

        public EpireProxyControlBatchElem(int controlHandle, int functionHandle, FunctionId functionId)
        {
            ControlHandle = controlHandle;
            FunctionHandle = functionHandle;
            FunctionId = functionId;
        }

        [DataMember]
        [ProtoMember(1)]
        public int ControlHandle { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public int FunctionHandle { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public FunctionId FunctionId { get; set; }
    }

    /// <summary>
    /// Service to client: the function handle's proxy control has expired.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class ReturnExpiredFunctionHandleBatchElem : AssignerBatchElem
    {
        public ReturnExpiredFunctionHandleBatchElem()
        {
        }

        public ReturnExpiredFunctionHandleBatchElem(int functionHandle, int controlHandle)
        {
            FunctionHandle = functionHandle;
            ControlHandle = controlHandle;
        }

        [DataMember]
        [ProtoMember(1)]
        public int FunctionHandle { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public int ControlHandle { get; set; }
    }

    /// <summary>
    /// Service to client: the function's display value for its proxy control.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class ReturnProxyDisplayBatchElem : AssignerBatchElem
    {
        public ReturnProxyDisplayBatchElem()
        {
        }

        public ReturnProxyDisplayBatchElem(int functionHandle, ValueEventArgs display)
        {
            FunctionHandle = functionHandle;
            Display = display;
        }

        [DataMember]
        [ProtoMember(1)]
        public int FunctionHandle { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public ValueEventArgs Display { get; set; }
    }

    /// <summary>
    /// Service to client: the function's prepare data and the handle of the proxy control made
    /// for it.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class ReturnProxyPrepareAndControlInfoBatchElem : AssignerBatchElem
    {
        public ReturnProxyPrepareAndControlInfoBatchElem()
        {
        }

        public ReturnProxyPrepareAndControlInfoBatchElem(int functionHandle, int controlHandle, PrepareEventArgs prepare)
        {
            FunctionHandle = functionHandle;
            ControlHandle = controlHandle;
            Prepare = prepare;
        }

        [DataMember]
        [ProtoMember(1)]
        public int FunctionHandle { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public int ControlHandle { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public PrepareEventArgs Prepare { get; set; }
    }

    /// <summary>
    /// Service to client: a function has been added to the assigner.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class ReturnNewFunctionAddedElem : AssignerBatchElem
    {
        [DataMember]
        [ProtoMember(1)]
        public FunctionId FunctionId { get; set; }
    }

    /// <summary>
    /// Client to service: an operator's input value for the proxy control. Taken from and given
    /// back to a shared pool, as inputs come often.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class SendProxyInputBatchElem : AssignerBatchElem, IMemoryPoolable
    {
        public static MemoryPool<SendProxyInputBatchElem> MemoryPool { get; } = new MemoryPool<SendProxyInputBatchElem>(true);

        [DataMember]
        [ProtoMember(1)]
        public int ControlHandle { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public ValueEventArgs Value { get; set; }

        public void Reset()
        {
            AddTime = 0;
            SequenceNo = 0;
            ControlHandle = 0;
            Value = null;
        }

        public void Free()
        {
            MemoryPool.Free(this);
        }
    }

    /// <summary>
    /// Client to service: assign the function at its location to the control.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class MakeAssignmentBatchElem : AssignerBatchElem
    {
        [DataMember]
        [ProtoMember(1)]
        public FunctionId FunctionId { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public AssignerFunctionLocation FunctionLocation { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public ControlId ControlId { get; set; }
    }
}
