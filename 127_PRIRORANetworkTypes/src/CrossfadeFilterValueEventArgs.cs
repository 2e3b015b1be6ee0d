/*
 * Carries a three-level map of crossfade settings, keyed by AssignerRegularity, then AutoSection,
 * then an int, together with an optional id and a refresh flag. It is a message that both
 * DataContract and protobuf-net serialize, under member numbers 1 to 3.
 */
namespace PRIRORA.NetworkTypes
{
  using System.Collections.Generic;
  using System.Runtime.Serialization;

  using ProtoBuf;

  [DataContract]
  [ProtoContract]
  public class CrossfadeFilterValueEventArgs : ValueEventArgs
  {
    #region Data Members

    [DataMember]
    [ProtoMember(1)]
    private int? m_uniqueId;

    [DataMember]
    [ProtoMember(2)]
    private Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> m_settings;

    [DataMember]
    [ProtoMember(3)]
    private bool m_refreshDataTable;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// This parameterless constructor is private, so outside code cannot call it; an instance built
    /// through it gets an empty map instead of null.
    /// </summary>
    private CrossfadeFilterValueEventArgs()
    {
      m_settings = new Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>>();
    }

    public CrossfadeFilterValueEventArgs(
      Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> settings,
      int? uniqueId = null,
      bool refreshDataTable = false)
    {
      // The caller's dictionary is stored as the same reference, so changes the caller makes to it
      // before sending also appear in Settings.
      m_settings = settings;
      m_uniqueId = uniqueId;
      m_refreshDataTable = refreshDataTable;
    }

    #endregion

    #region Public Properties

    public Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> Settings
    {
      get { return m_settings; }
    }

    public int? UniqueId
    {
      get { return m_uniqueId; }
      set { m_uniqueId = value; }
    }

    public bool RefreshDataTable
    {
      get { return m_refreshDataTable; }
    }

    #endregion
  }
}
