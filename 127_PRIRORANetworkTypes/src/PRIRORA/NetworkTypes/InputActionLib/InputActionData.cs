using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.InputActionLib
{
    /// <summary>
    /// Data that an input action matches against, such as a set of GPIs. Input actions sort and
    /// match on it, so it is comparable.
    /// </summary>
    public interface IInputActionData : IComparable
    {
    }

    /// <summary>Something that carries the data an input action matches against.</summary>
    public interface ISpecifiesInputActionData
    {
        IInputActionData Data { get; }
    }

    /// <summary>An edit to one input action of a cue, as OutputActionCmdData is for output actions.</summary>
    [DataContract, ProtoContract]
    [ProtoInclude(100, typeof(InputActionCmdDataSet))]
    [ProtoInclude(101, typeof(InputActionCmdDataDelete))]
    [ProtoInclude(102, typeof(InputActionCmdDataSetEnabled))]
    [ProtoInclude(103, typeof(InputActionCmdDataSetOneShot))]
    [KnownType(typeof(InputActionCmdDataSet))]
    [KnownType(typeof(InputActionCmdDataDelete))]
    [KnownType(typeof(InputActionCmdDataSetEnabled))]
    [KnownType(typeof(InputActionCmdDataSetOneShot))]
    public abstract class InputActionCmdData
    {
    }
}
