/*
 * Picks the XmlFileLayout for a TDM scheme, and the choice depends on whether locking to MADI over
 * Blacklight is enabled.
 */
using PRIRORA.BulkIO;
using PRIRORA.IODevice;
using System;

namespace Blacklight
{
  internal static class EditorManager
  {
    /// <summary>
    /// A missing sample rate becomes 0 in both branches. With locking on, any scheme other than
    /// Synchronous or Disabled throws. With locking off, Disabled yields null and any other scheme
    /// yields a TextFileTable.
    /// </summary>
    public static XmlFileLayout CreateLayout(TdmScheme tdmScheme, int index, SampleRateStatus sampleRateStatus)
    {
      if (Options.Options.CanLockToMadiOverBlacklight)
      {
        switch (tdmScheme)
        {
          case TdmScheme.Synchronous:

            return new LineQueue(sampleRateStatus.SampleRate ?? default(int));

          case TdmScheme.Disabled:

            return new FunctionEventArgs();

          default:

            throw new ArgumentException("Unexpected TdmScheme.");
        }
      }
      else
      {
        switch (tdmScheme)
        {
          case TdmScheme.Disabled:

            return null;

          default:

            return new TextFileTable(index, sampleRateStatus.SampleRate ?? 0);
        }
      }
    }
  }
}
