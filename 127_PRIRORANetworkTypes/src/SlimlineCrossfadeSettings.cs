/*
 * Holds crossfade timing as three shorts counted in centiseconds, converts them to seconds or
 * milliseconds on read, and converts from seconds on write; both DataContract and protobuf-net
 * serialize it. An instance can be built from a CrossfadeSettings, cloned, compared field by
 * field, or asked for the longest time its timing covers.
 */
namespace PRIRORA.NetworkTypes
{
  using System;

  using System.Runtime.Serialization;

  using ProtoBuf;

  [ProtoContract]
  [DataContract]
  public class SlimlineCrossfadeSettings : ICloneable
  {
    public const double DefaultStartTimeSeconds = 0;

    public const double DefaultDurationSeconds = 0;

    public const double DefaultSwitchAtSeconds = 0;

    private const short DefaultStartTimeCentiseconds = 0;

    private const short DefaultDurationCentiseconds = 0;

    private const short DefaultSwitchAtCentiseconds = 0;

    public const short DefaultStartTimeMilliseconds = 0;

    public const short DefaultDurationMilliseconds = 0;

    public const short DefaultSwitchAtMilliseconds = 0;

    [ProtoMember(1)]
    [DataMember]
    private short m_startTimeCentiseconds;

    [DataMember]
    [ProtoMember(2)]
    private short m_durationCentiseconds;

    [DataMember]
    [ProtoMember(3)]
    private short m_switchAtCentiseconds;

    public SlimlineCrossfadeSettings()
    {
    }

    public SlimlineCrossfadeSettings(CrossfadeSettings crossfadeSettings)
    {
      StartTimeSeconds = crossfadeSettings.StartTime;
      DurationSeconds = crossfadeSettings.Duration;
      SwitchAtSeconds = crossfadeSettings.SwitchAt;
    }

    public short StartTimeMilliseconds
    {
      // Each centisecond is 10 ms, and the product is cast back to short, so any field above 3276
      // wraps; for example, 3277 × 10 = 32770 becomes -32766.
      get { return (short)(m_startTimeCentiseconds * 10); }
    }

    public short DurationMilliseconds
    {
      get { return (short)(m_durationCentiseconds * 10); }
    }

    public short SwitchAtMilliseconds
    {
      get { return (short)(m_switchAtCentiseconds * 10); }
    }

    public double StartTimeSeconds
    {
      get { return m_startTimeCentiseconds / 100.0; }
      // The cast truncates toward zero, so 1.239 s becomes 123.9 and then 123 cs, which reads back
      // as 1.23 s; a short can hold at most 327.67 s.
      set { m_startTimeCentiseconds = (short)(value * 100); }
    }

    public double DurationSeconds
    {
      get { return m_durationCentiseconds / 100.0; }
      set { m_durationCentiseconds = (short)(value * 100); }
    }

    public double SwitchAtSeconds
    {
      get { return m_switchAtCentiseconds / 100.0; }
      set { m_switchAtCentiseconds = (short)(value * 100); }
    }

    public virtual object Clone()
    {
      // Every field is a short value, so the memberwise copy shares no state with the original.
      return MemberwiseClone();
    }

    public int GetMaxCrossfadeTimeMilliseconds()
    {
      // Returns the later of the fade end (start plus duration) and the switch point; for example,
      // start 50, duration 200 and switch 100 give 250 × 10 = 2500 ms. The sum is computed as an
      // int, so it cannot wrap the way the short properties do.
      if (m_startTimeCentiseconds + m_durationCentiseconds > m_switchAtCentiseconds)
        return (m_startTimeCentiseconds + m_durationCentiseconds) * 10;
      return m_switchAtCentiseconds * 10;
    }

    public bool ContainsDefaultValues
    {
      get { return m_startTimeCentiseconds == 0 && m_durationCentiseconds == 0 && m_switchAtCentiseconds == 0; }
    }

    public bool FilterValuesMatch(SlimlineCrossfadeSettings other)
    {
      if (other == null) return false;
      return m_durationCentiseconds == other.m_durationCentiseconds && m_startTimeCentiseconds == other.m_startTimeCentiseconds && m_switchAtCentiseconds == other.m_switchAtCentiseconds;
    }

    public override string ToString()
    {
      return "Start:" + m_startTimeCentiseconds + "cs Duration:" + m_durationCentiseconds + "cs Switch@:" + m_switchAtCentiseconds + "cs";
    }
  }
}
