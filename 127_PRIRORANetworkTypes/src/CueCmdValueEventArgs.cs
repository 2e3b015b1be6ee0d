/*
 * Defines the messages for cue commands, each serialized by both DataContract and protobuf-net.
 * CueCmdValueEventArgs is the base for commands that carry a cue id, and AllCueCmdValueEventArgs
 * is a base with no data for the other commands, which carry no id; each subclass adds its own
 * payload fields. Both base classes list their subclasses twice, once with KnownType for
 * DataContractSerializer and once with a numbered ProtoInclude for protobuf-net. This lets a
 * receiver that expects the base type rebuild the exact subclass. Every class keeps a public or
 * protected parameterless constructor for the deserializers.
 */
namespace PRIRORA.NetworkTypes
{
  using System.Collections.Generic;
  using System.Runtime.Serialization;

  using ProtoBuf;

  using TimecodeLib;

  // Each ProtoInclude number from 100 to 115 identifies one subclass on the wire, so each must
  // stay unique within this base and bound to its type; renumbering stops peers that use the old
  // numbers from reading the data. A new subclass needs both a KnownType line and a ProtoInclude
  // line here, or one of the two serializers cannot handle it.
  [DataContract]
  [ProtoContract]
  [KnownType(typeof(DeleteCueValueEventArgs))]
  [ProtoInclude(100, typeof(DeleteCueValueEventArgs))]
  [KnownType(typeof(DuplicateCueValueEventArgs))]
  [ProtoInclude(101, typeof(DuplicateCueValueEventArgs))]
  [KnownType(typeof(FireCueValueEventArgs))]
  [ProtoInclude(102, typeof(FireCueValueEventArgs))]
  [KnownType(typeof(SelectCueValueEventArgs))]
  [ProtoInclude(103, typeof(SelectCueValueEventArgs))]
  [KnownType(typeof(SetCueGroupValueEventArgs))]
  [ProtoInclude(104, typeof(SetCueGroupValueEventArgs))]
  [KnownType(typeof(SetCueNameValueEventArgs))]
  [ProtoInclude(105, typeof(SetCueNameValueEventArgs))]
  [KnownType(typeof(SetCueSkipValueEventArgs))]
  [ProtoInclude(106, typeof(SetCueSkipValueEventArgs))]
  [KnownType(typeof(MoveCueValueEventArgs))]
  [ProtoInclude(107, typeof(MoveCueValueEventArgs))]
  [KnownType(typeof(SetCueNotesValueEventArgs))]
  [ProtoInclude(108, typeof(SetCueNotesValueEventArgs))]
  [KnownType(typeof(InputActionCmdEventArgs))]
  [ProtoInclude(109, typeof(InputActionCmdEventArgs))]
  [KnownType(typeof(OutputActionCmdEventArgs))]
  [ProtoInclude(110, typeof(OutputActionCmdEventArgs))]
  [KnownType(typeof(ModifyCueSceneFilterValueEventArgs))]
  [ProtoInclude(111, typeof(ModifyCueSceneFilterValueEventArgs))]
  [KnownType(typeof(SetCueTransitionTimeValueEventArgs))]
  [ProtoInclude(112, typeof(SetCueTransitionTimeValueEventArgs))]
  [KnownType(typeof(SetOutputActionFirePointValueEventArgs))]
  [ProtoInclude(113, typeof(SetOutputActionFirePointValueEventArgs))]
  [KnownType(typeof(SetCueNumberValueEventArgs))]
  [ProtoInclude(114, typeof(SetCueNumberValueEventArgs))]
  [KnownType(typeof(SetCueLockedValueEventArgs))]
  [ProtoInclude(115, typeof(SetCueLockedValueEventArgs))]
  public class CueCmdValueEventArgs : ValueEventArgs
  {
    #region Data Members

    // Subclasses also use ProtoMember(1) without clashing with this field, because protobuf-net
    // writes each subclass's fields in their own nested message under that subclass's include
    // number.
    [DataMember]
    [ProtoMember(1)]
    private int m_uniqueId;

    #endregion

    #region Constructors and Destructors

    public CueCmdValueEventArgs(int uniqueId)
    {
      m_uniqueId = uniqueId;
    }

    // Kept for the serializers; an instance made with it has UniqueId 0 until the field is read
    // in.
    public CueCmdValueEventArgs()
    {
    }

    #endregion

    #region Public Properties

    // There is no setter, so the id comes only from the constructor or from deserialization.
    public int UniqueId
    {
      get { return m_uniqueId; }
    }

    #endregion
  }

  /// <summary>
  /// Include numbers are counted per base class, so 100 to 109 here may repeat numbers used on
  /// CueCmdValueEventArgs. The order of the attributes does not matter, but each number must stay
  /// bound to its type. SetSkipActionColumnEventArgs, under number 102, is itself abstract and
  /// lists its own two subclasses.
  /// </summary>
  [DataContract]
  [ProtoContract]
  [KnownType(typeof(SetCrossfadeBypassValueEventArgs))]
  [ProtoInclude(103, typeof(SetCrossfadeBypassValueEventArgs))]
  [KnownType(typeof(SetTransitionBypassValueEventArgs))]
  [ProtoInclude(104, typeof(SetTransitionBypassValueEventArgs))]
  [KnownType(typeof(SetSkipActionColumnEventArgs))]
  [ProtoInclude(102, typeof(SetSkipActionColumnEventArgs))]
  [KnownType(typeof(SetSkipAllValueEventArgs))]
  [ProtoInclude(100, typeof(SetSkipAllValueEventArgs))]
  [KnownType(typeof(SetSkipBypassValueEventArgs))]
  [ProtoInclude(101, typeof(SetSkipBypassValueEventArgs))]
  [KnownType(typeof(SetGroupEditBypassValueEventArgs))]
  [ProtoInclude(105, typeof(SetGroupEditBypassValueEventArgs))]
  [KnownType(typeof(SetLockModeValueEventArgs))]
  [ProtoInclude(109, typeof(SetLockModeValueEventArgs))]
  [KnownType(typeof(SetSceneIdBypassValueEventArgs))]
  [ProtoInclude(108, typeof(SetSceneIdBypassValueEventArgs))]
  [KnownType(typeof(SetGroupEditAllValueEventArgs))]
  [ProtoInclude(106, typeof(SetGroupEditAllValueEventArgs))]
  [KnownType(typeof(SetGoBypassValueEventArgs))]
  [ProtoInclude(107, typeof(SetGoBypassValueEventArgs))]
  public class AllCueCmdValueEventArgs : ValueEventArgs
  {
  }

  /// <summary>
  /// Adds no fields, so the inherited UniqueId is the whole payload; FireCueValueEventArgs and
  /// SelectCueValueEventArgs have the same shape.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class DeleteCueValueEventArgs : CueCmdValueEventArgs
  {
    public DeleteCueValueEventArgs(int uniqueId)
      : base(uniqueId)
    {
    }

    public DeleteCueValueEventArgs()
    {
    }
  }

  [DataContract]
  [ProtoContract]
  public class DuplicateCueValueEventArgs : CueCmdValueEventArgs
  {
    #region Data Members

    [DataMember]
    [ProtoMember(1)]
    private int? m_insertAtId;

    [DataMember]
    [ProtoMember(2)]
    private List<int> m_cuesToCopy;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// This constructor passes no id to the base, so UniqueId stays 0; the cues to act on travel in
    /// the list, and the position travels in the nullable InsertAtId.
    /// </summary>
    public DuplicateCueValueEventArgs(int? insertAtId, List<int> cuesToCopy)
    {
      m_insertAtId = insertAtId;
      // The list is kept by reference, not copied, so changes the sender makes to it before
      // serialization are sent as well.
      m_cuesToCopy = cuesToCopy;
    }

    public DuplicateCueValueEventArgs()
    {
    }

    #endregion

    #region Public Properties

    public int? InsertAtId
    {
      get { return m_insertAtId; }
    }

    public List<int> CuesToCopy
    {
      get { return m_cuesToCopy; }
    }

    #endregion
  }

  [DataContract]
  [ProtoContract]
  public class FireCueValueEventArgs : CueCmdValueEventArgs
  {
    public FireCueValueEventArgs(int uniqueId)
      : base(uniqueId)
    {
    }

    public FireCueValueEventArgs()
    {
    }
  }

  /// <summary>
  /// Pairs a cue id, which the base stores as UniqueId, with an action index and a payload from
  /// InputActionLib; the payload type must also be serializable by both serializers for this
  /// message to be sent.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class InputActionCmdEventArgs : CueCmdValueEventArgs
  {
    #region Data Members

    [DataMember]
    [ProtoMember(1)]
    private InputActionLib.InputActionCmdData m_data;

    [DataMember]
    [ProtoMember(2)]
    private int m_inputActionIndex;

    #endregion

    #region Constructors and Destructors

    public InputActionCmdEventArgs(int cueId, int inputActionIndex, InputActionLib.InputActionCmdData data)
      : base(cueId)
    {
      m_inputActionIndex = inputActionIndex;
      m_data = data;
    }

    public InputActionCmdEventArgs()
    {
    }

    #endregion

    #region Public Properties

    public InputActionLib.InputActionCmdData Data
    {
      get { return m_data; }
    }

    public int InputActionIndex
    {
      get { return m_inputActionIndex; }
    }

    #endregion
  }

  [DataContract]
  [ProtoContract]
  public class ModifyCueSceneFilterValueEventArgs : CueCmdValueEventArgs
  {
    /// <summary>
    /// Holds a complete SetSceneFilterValueEventArgs as a nested member, so that type's own
    /// contract decides how the filter change is encoded inside this message.
    /// </summary>
    [DataMember]
    [ProtoMember(1)]
    private SetSceneFilterValueEventArgs m_setSceneFilterValueEventArgs;

    public ModifyCueSceneFilterValueEventArgs(int uniqueId, SetSceneFilterValueEventArgs setSceneFilterValueEventArgs)
      : base(uniqueId)
    {
      m_setSceneFilterValueEventArgs = setSceneFilterValueEventArgs;
    }

    public ModifyCueSceneFilterValueEventArgs()
    {
    }

    public SetSceneFilterValueEventArgs SetSceneFilterValueEventArgs
    {
      get { return m_setSceneFilterValueEventArgs; }
    }
  }

  [DataContract]
  [ProtoContract]
  public class MoveCueValueEventArgs : CueCmdValueEventArgs
  {
    #region Data Members

    [DataMember]
    [ProtoMember(1)]
    private int? m_insertAtId;

    [DataMember]
    [ProtoMember(2)]
    private List<int> m_cuesToMove;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Same shape as the duplicate command: UniqueId stays 0, and the targets are the listed cues
    /// plus the optional InsertAtId.
    /// </summary>
    public MoveCueValueEventArgs(int? insertAtId, List<int> cuesToMove)
    {
      m_insertAtId = insertAtId;
      m_cuesToMove = cuesToMove;
    }

    public MoveCueValueEventArgs()
    {
    }

    #endregion

    #region Public Properties

    public int? InsertAtId
    {
      get { return m_insertAtId; }
    }

    public List<int> CuesToMove
    {
      get { return m_cuesToMove; }
    }

    #endregion
  }

  /// <summary>
  /// Same layout as InputActionCmdEventArgs, with an OutputActionLib payload and its own index at
  /// member 2.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class OutputActionCmdEventArgs : CueCmdValueEventArgs
  {
    #region Data Members

    [DataMember]
    [ProtoMember(1)]
    private OutputActionLib.OutputActionCmdData m_data;

    [DataMember]
    [ProtoMember(2)]
    private int m_outputActionIndex;

    #endregion

    #region Constructors and Destructors

    public OutputActionCmdEventArgs(int cueId, int outputActionIndex, OutputActionLib.OutputActionCmdData data)
      : base(cueId)
    {
      m_outputActionIndex = outputActionIndex;
      m_data = data;
    }

    public OutputActionCmdEventArgs()
    {
    }

    #endregion

    #region Public Properties

    public OutputActionLib.OutputActionCmdData Data
    {
      get { return m_data; }
    }

    public int OutputActionIndex
    {
      get { return m_outputActionIndex; }
    }

    #endregion
  }

  [DataContract]
  [ProtoContract]
  public class SelectCueValueEventArgs : CueCmdValueEventArgs
  {
    public SelectCueValueEventArgs(int uniqueId)
      : base(uniqueId)
    {
    }

    public SelectCueValueEventArgs()
    {
    }
  }

  /// <summary>
  /// Holds a single bool at member 1 and no cue id; SetGoBypass, SetGroupEditAll,
  /// SetGroupEditBypass, SetSceneIdBypass, SetSkipAll and SetSkipBypass follow the same pattern
  /// under AllCueCmdValueEventArgs.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class SetCrossfadeBypassValueEventArgs : AllCueCmdValueEventArgs
  {
    [DataMember]
    [ProtoMember(1)]
    private bool m_crossfadeBypass;

    public SetCrossfadeBypassValueEventArgs(bool crossfadeBypass)
    {
      m_crossfadeBypass = crossfadeBypass;
    }

    public SetCrossfadeBypassValueEventArgs()
    {
    }

    public bool CrossfadeBypass
    {
      get { return m_crossfadeBypass; }
    }
  }

  /// <summary>
  /// The CueGroupId payload is nested under member 1, so that type needs contracts for both
  /// serializers.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class SetCueGroupValueEventArgs : CueCmdValueEventArgs
  {
    #region Data Members

    [DataMember]
    [ProtoMember(1)]
    private CueGroupId m_groupId;

    #endregion

    #region Constructors and Destructors

    public SetCueGroupValueEventArgs(int uniqueId, CueGroupId groupId)
      : base(uniqueId)
    {
      m_groupId = groupId;
    }

    public SetCueGroupValueEventArgs()
    {
    }

    #endregion

    #region Public Properties

    public CueGroupId GroupId
    {
      get { return m_groupId; }
    }

    #endregion
  }

  /// <summary>
  /// Sets one cue's locked flag, while SetLockModeValueEventArgs further down carries a CueLockMode
  /// without any cue id.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class SetCueLockedValueEventArgs : CueCmdValueEventArgs
  {
    #region Data Members

    [DataMember]
    [ProtoMember(1)]
    private bool m_locked;

    #endregion

    #region Constructors and Destructors

    public SetCueLockedValueEventArgs(int uniqueId, bool locked)
      : base(uniqueId)
    {
      m_locked = locked;
    }

    public SetCueLockedValueEventArgs()
    {
    }

    #endregion

    #region Public Properties

    public bool Locked
    {
      get { return m_locked; }
    }

    #endregion
  }

  /// <summary>
  /// SetCueName, SetCueNotes and SetCueNumber each carry one string at member 1; the number is also
  /// a string, and nothing here checks that it is numeric.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class SetCueNameValueEventArgs : CueCmdValueEventArgs
  {
    #region Data Members

    [DataMember]
    [ProtoMember(1)]
    private string m_newName;

    #endregion

    #region Constructors and Destructors

    public SetCueNameValueEventArgs(int uniqueId, string newName)
      : base(uniqueId)
    {
      m_newName = newName;
    }

    public SetCueNameValueEventArgs()
    {
    }

    #endregion

    #region Public Properties

    public string NewName
    {
      get { return m_newName; }
    }

    #endregion
  }

  [DataContract]
  [ProtoContract]
  public class SetCueNotesValueEventArgs : CueCmdValueEventArgs
  {
    #region Data Members

    [DataMember]
    [ProtoMember(1)]
    private string m_newNotes;

    #endregion

    #region Constructors and Destructors

    public SetCueNotesValueEventArgs(int uniqueId, string newNotes)
      : base(uniqueId)
    {
      m_newNotes = newNotes;
    }

    public SetCueNotesValueEventArgs()
    {
    }

    #endregion

    #region Public Properties

    public string NewNotes
    {
      get { return m_newNotes; }
    }

    #endregion
  }

  [DataContract]
  [ProtoContract]
  public class SetCueNumberValueEventArgs : CueCmdValueEventArgs
  {
    #region Data Members

    [DataMember]
    [ProtoMember(1)]
    private string m_newNumber;

    #endregion

    #region Constructors and Destructors

    public SetCueNumberValueEventArgs(int uniqueId, string newNumber)
      : base(uniqueId)
    {
      m_newNumber = newNumber;
    }

    public SetCueNumberValueEventArgs()
    { 
    } 

    #endregion

    #region Public Properties

    public string NewNumber
    {
      get { return m_newNumber; }
    }

    #endregion
  }

  /// <summary>
  /// Applies to the single cue named by UniqueId, while SetSkipAllValueEventArgs carries one skip
  /// value with no cue id.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class SetCueSkipValueEventArgs : CueCmdValueEventArgs
  {
    #region Data Members

    [DataMember]
    [ProtoMember(1)]
    private bool m_skip;

    #endregion

    #region Constructors and Destructors

    public SetCueSkipValueEventArgs(int uniqueId, bool skip)
      : base(uniqueId)
    {
      m_skip = skip;
    }

    public SetCueSkipValueEventArgs()
    {
    }

    #endregion

    #region Public Properties

    public bool Skip
    {
      get { return m_skip; }
    }

    #endregion
  }

  /// <summary>
  /// The Timecode value comes from TimecodeLib and is serialized as a nested member, so it must be
  /// serializable by both serializers.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class SetCueTransitionTimeValueEventArgs : CueCmdValueEventArgs
  {
    #region Data Members

    [DataMember]
    [ProtoMember(1)]
    private Timecode m_autoTransitionTime;

    #endregion

    #region Constructors and Destructors

    public SetCueTransitionTimeValueEventArgs(int uniqueId, Timecode autoTransitionTime)
      : base(uniqueId)
    {
      m_autoTransitionTime = autoTransitionTime;
    }

    public SetCueTransitionTimeValueEventArgs()
    {
    }

    #endregion

    #region Public Properties

    public Timecode AutoTransitionTime
    {
      get { return m_autoTransitionTime; }
    }

    #endregion
  }

  [DataContract]
  [ProtoContract]
  public class SetGoBypassValueEventArgs : AllCueCmdValueEventArgs
  {
    [DataMember]
    [ProtoMember(1)]
    private bool m_goBypass;

    public SetGoBypassValueEventArgs(bool goBypass)
    {
      m_goBypass = goBypass;
    }

    public SetGoBypassValueEventArgs()
    {
    }

    public bool GoBypass
    {
      get { return m_goBypass; }
    }
  }

  [DataContract]
  [ProtoContract]
  public class SetGroupEditAllValueEventArgs : AllCueCmdValueEventArgs
  {
    [DataMember]
    [ProtoMember(1)]
    private bool m_groupEditAll;

    public SetGroupEditAllValueEventArgs(bool groupEditAll)
    {
      m_groupEditAll = groupEditAll;
    }

    public SetGroupEditAllValueEventArgs()
    {
    }

    public bool GroupEditAll
    {
      get { return m_groupEditAll; }
    }
  }

  [DataContract]
  [ProtoContract]
  public class SetGroupEditBypassValueEventArgs : AllCueCmdValueEventArgs
  {
    [DataMember]
    [ProtoMember(1)]
    private bool m_groupEditBypass;

    public SetGroupEditBypassValueEventArgs(bool groupEditBypass)
    {
      m_groupEditBypass = groupEditBypass;
    }

    public SetGroupEditBypassValueEventArgs()
    {
    }

    public bool GroupEditBypass
    {
      get { return m_groupEditBypass; }
    }
  }

  [DataContract]
  [ProtoContract]
  public class SetLockModeValueEventArgs : AllCueCmdValueEventArgs
  {
    /// <summary>
    /// Unlike its siblings, the serialized member is an auto-property with a private setter rather
    /// than a field, so deserialization sets it through that setter.
    /// </summary>
    public SetLockModeValueEventArgs(CueLockMode lockMode)
    {
      LockMode = lockMode;
    }

    public SetLockModeValueEventArgs()
    {
    }

    [DataMember]
    [ProtoMember(1)]
    public CueLockMode LockMode { get; private set; }
  }

  /// <summary>
  /// Selects one output action within the cue by index, in addition to the inherited cue id, and
  /// gives that action a new CueOutputActionFirePoint.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class SetOutputActionFirePointValueEventArgs : CueCmdValueEventArgs
  {
    #region Data Members

    [DataMember]
    [ProtoMember(1)]
    private int m_outputActionIndex;

    [DataMember]
    [ProtoMember(2)]
    private CueOutputActionFirePoint m_firePoint;

    #endregion

    #region Constructors and Destructors

    public SetOutputActionFirePointValueEventArgs(int uniqueId, int outputActionIndex, CueOutputActionFirePoint firePoint)
      : base(uniqueId)
    {
      m_outputActionIndex = outputActionIndex;
      m_firePoint = firePoint;
    }

    public SetOutputActionFirePointValueEventArgs()
    {
    }

    #endregion

    #region Public Properties

    public int OutputActionIndex
    {
      get { return m_outputActionIndex; }
    }

    public CueOutputActionFirePoint FirePoint
    {
      get { return m_firePoint; }
    }

    #endregion
  }

  [DataContract]
  [ProtoContract]
  public class SetSceneIdBypassValueEventArgs : AllCueCmdValueEventArgs
  {
    [DataMember]
    [ProtoMember(1)]
    private bool m_sceneIdBypass;

    public SetSceneIdBypassValueEventArgs(bool sceneIdBypass)
    {
      m_sceneIdBypass = sceneIdBypass;
    }

    public SetSceneIdBypassValueEventArgs()
    {
    }

    public bool SceneIdBypass
    {
      get { return m_sceneIdBypass; }
    }
  }

  /// <summary>
  /// This class is abstract, so only its two subclasses appear on the wire. Its include numbers 100
  /// and 101 are counted apart from those on AllCueCmdValueEventArgs and nest under number 102
  /// there.
  /// </summary>
  [DataContract]
  [ProtoContract]
  [KnownType(typeof(SetSkipInputActionColumnEventArgs))]
  [ProtoInclude(100, typeof(SetSkipInputActionColumnEventArgs))]
  [KnownType(typeof(SetSkipOutputActionColumnEventArgs))]
  [ProtoInclude(101, typeof(SetSkipOutputActionColumnEventArgs))]
  public abstract class SetSkipActionColumnEventArgs : AllCueCmdValueEventArgs
  {
    #region Data Members

    /// <summary>
    /// Both fields are readonly, so after construction only deserialization writes them.
    /// </summary>
    [DataMember]
    [ProtoMember(1)]
    private readonly int m_columnIndex;

    [DataMember]
    [ProtoMember(2)]
    private readonly bool m_skip;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Protected, so only the two subclasses can create an instance; each passes its own action
    /// index through as ColumnIndex.
    /// </summary>
    protected SetSkipActionColumnEventArgs(int columnIndex, bool skip)
    {
      m_columnIndex = columnIndex;
      m_skip = skip;
    }

    protected SetSkipActionColumnEventArgs()
    {
    }

    #endregion

    #region Public Properties

    public int ColumnIndex
    {
      get { return m_columnIndex; }
    }

    public bool Skip
    {
      get { return m_skip; }
    }

    #endregion
  }

  [DataContract]
  [ProtoContract]
  public class SetSkipInputActionColumnEventArgs : SetSkipActionColumnEventArgs
  {
    /// <summary>
    /// The input action index becomes the shared ColumnIndex; the subclass type alone tells
    /// receivers that this is an input column.
    /// </summary>
    public SetSkipInputActionColumnEventArgs(int inputActionIndex, bool skip)
      : base(inputActionIndex, skip)
    {
    }

    public SetSkipInputActionColumnEventArgs()
    {
    }
  }

  [DataContract]
  [ProtoContract]
  public class SetSkipOutputActionColumnEventArgs : SetSkipActionColumnEventArgs
  {
    /// <summary>
    /// Identical to the input variant apart from its type, which marks the column as an output
    /// column.
    /// </summary>
    public SetSkipOutputActionColumnEventArgs(int outputActionIndex, bool skip)
      : base(outputActionIndex, skip)
    {
    }

    public SetSkipOutputActionColumnEventArgs()
    {
    }
  }

  [DataContract]
  [ProtoContract]
  public class SetSkipAllValueEventArgs : AllCueCmdValueEventArgs
  {
    #region Data Members

    [DataMember]
    [ProtoMember(1)]
    private bool m_skip;

    #endregion

    #region Constructors and Destructors

    public SetSkipAllValueEventArgs(bool skip)
    {
      m_skip = skip;
    }

    public SetSkipAllValueEventArgs()
    {
    }

    #endregion

    #region Public Properties

    public bool Skip
    {
      get { return m_skip; }
    }

    #endregion
  }

  [DataContract]
  [ProtoContract]
  public class SetSkipBypassValueEventArgs : AllCueCmdValueEventArgs
  {
    [DataMember]
    [ProtoMember(1)]
    private bool m_skipBypass;

    public SetSkipBypassValueEventArgs(bool skipBypass)
    {
      m_skipBypass = skipBypass;
    }

    public SetSkipBypassValueEventArgs()
    {
    }

    public bool SkipBypass
    {
      get { return m_skipBypass; }
    }
  }
}
