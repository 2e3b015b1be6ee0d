/*
 * Holds the sys-ex ID bytes compared against message byte 1, and a Desc extension that labels each
 * SysexType, returning "NA" for any other value.
 */
namespace PRIRORA.MidiUtilsLib
{
  public static class SysExTypeEx
  {
    public const byte PriroraSysExId = 0x2B;  // 0x2B = 43
    public const byte RealTimeSysExId = 0x7f;  // 0x7f = 127

    public static string Desc(this SysexType sysexType)
    {
      switch (sysexType)
      {
        case SysexType.DawSysex:
          return "Daw";

        case SysexType.PriroraSysex:
          return "Prirora";

        case SysexType.RealtimeSysex:
          return "Realtime";

        default:
          return "NA";
      }
    }
  }
}
