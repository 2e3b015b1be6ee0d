using System.Runtime.Serialization;
using ProtoBuf;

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
    [ProtoInclude(100, typeof(CreateProxyControlBatchElem))]
    [ProtoInclude(101, typeof(EpireProxyControlBatchElem))]
    [ProtoInclude(102, typeof(ReturnExpiredFunctionHandleBatchElem))]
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
}
