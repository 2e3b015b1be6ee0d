/*
 * Builds a SubHostIdProvider labelled "ConsoleIo" that maps the name of each named SubHostID enum
 * member to its ushort value.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IONet.Domains;

namespace PRIRORA.ConsoleIO
{
  public static class ConsoleIoSubHostIdProvider
  {
    public static SubHostIdProvider Build()
    {
      var enumNameToSubHostId = new Dictionary<string, ushort>();
      foreach (SubHostID e in Enum.GetValues(typeof(SubHostID)))
      {
        string val = Enum.GetName(typeof(SubHostID), e);
        if (!string.IsNullOrEmpty(val))
        {
          // Dictionary.Add throws on a repeated name instead of overwriting it.
          enumNameToSubHostId.Add(val, (ushort)e);
        }
      }
      return new SubHostIdProvider(
        "ConsoleIo",
        enumNameToSubHostId
      );
    }
  }
}
