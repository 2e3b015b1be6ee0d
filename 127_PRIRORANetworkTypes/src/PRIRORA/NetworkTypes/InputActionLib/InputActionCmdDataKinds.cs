using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.InputActionLib
{
    // The edits to a cue's input action, as the cue automation view models (196) send them; the
    // input-side twins of OutputActionCmdDataSet, Delete, SetEnabled and SetOneShot.

    /// <summary>Sets the whole input action.</summary>
    [DataContract, ProtoContract]
    public class InputActionCmdDataSet : InputActionCmdData
    {
        [DataMember, ProtoMember(1)]
        private readonly InputActionEventArgs m_inputAction;

        public InputActionCmdDataSet(InputActionEventArgs inputAction)
        {
            m_inputAction = inputAction;
        }

        public InputActionCmdDataSet()
        {
        }

        public InputActionEventArgs InputAction => m_inputAction;
    }

    /// <summary>Deletes the input action; the type alone says so.</summary>
    [DataContract, ProtoContract]
    public class InputActionCmdDataDelete : InputActionCmdData
    {
    }

    /// <summary>Sets whether the input action's trigger is enabled.</summary>
    [DataContract, ProtoContract]
    public class InputActionCmdDataSetEnabled : InputActionCmdData
    {
        [DataMember, ProtoMember(1)]
        private readonly bool m_enabled;

        public InputActionCmdDataSetEnabled(bool enabled)
        {
            m_enabled = enabled;
        }

        public InputActionCmdDataSetEnabled()
        {
        }

        public bool Enabled => m_enabled;
    }

    /// <summary>Sets whether the input action fires only once.</summary>
    [DataContract, ProtoContract]
    public class InputActionCmdDataSetOneShot : InputActionCmdData
    {
        [DataMember, ProtoMember(1)]
        private readonly bool m_oneShot;

        public InputActionCmdDataSetOneShot(bool oneShot)
        {
            m_oneShot = oneShot;
        }

        public InputActionCmdDataSetOneShot()
        {
        }

        public bool OneShot => m_oneShot;
    }
}
