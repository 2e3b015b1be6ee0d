/*
 * Carries the same three-level map as CrossfadeFilterValueEventArgs, keyed by AssignerRegularity,
 * AutoSection and an int, but with SlimlineCrossfadeSettings values and as a single member for
 * DataContract and protobuf-net.
 */
namespace PRIRORA.NetworkTypes
{
  using System.Collections.Generic;
  using System.Runtime.Serialization;

  using ProtoBuf;

  [DataContract]
  [ProtoContract]
  public class SlimlineCrossfadeFilterValueEventArgs : ValueEventArgs
  {
    #region Data Members

    [DataMember]
    [ProtoMember(1)]
    private Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, SlimlineCrossfadeSettings>>> m_settings;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// This constructor is private, so outside code cannot call it, and it starts with an empty
    /// map. The public constructor instead keeps the caller's dictionary by reference.
    /// </summary>
    private SlimlineCrossfadeFilterValueEventArgs()
    {
      m_settings = new Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, SlimlineCrossfadeSettings>>>();
    }

    public SlimlineCrossfadeFilterValueEventArgs(Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, SlimlineCrossfadeSettings>>> settings)
    {
      m_settings = settings;
    }

    #endregion

    #region Public Properties

    public Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, SlimlineCrossfadeSettings>>> Settings
    {
      get { return m_settings; }
    }

    #endregion
  }
}
