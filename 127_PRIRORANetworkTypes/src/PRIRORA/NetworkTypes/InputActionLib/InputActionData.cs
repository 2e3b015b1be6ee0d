using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.InputActionLib
{
    /// <summary>Data that an input action matches against, such as a set of GPIs.</summary>
    public interface IInputActionData
    {
    }

    /// <summary>An edit to one input action of a cue, as OutputActionCmdData is for output actions.</summary>
    [DataContract, ProtoContract]
    public abstract class InputActionCmdData
    {
    }
}
