using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.GenericFunctionLib.GenericStorageLib
{
  /// <summary>
  /// MementoFileStorageFileIdMap
  /// </summary>
  public static class MementoFileStorageFileIdMap
  {
    /// <summary>
    /// Its level is Information, but every message from this class is traced as an Error.
    /// </summary>
    private static readonly SeverityTraceSource Trace = new SeverityTraceSource("MementoFileStorageFileIdMap", SourceLevels.Information);

    /// <summary>
    /// A process-wide map holding one default file id per regularity. Every access locks on the
    /// dictionary itself.
    /// </summary>
    private static readonly Dictionary<AssignerRegularity, FileStorageFileId> defaultFileIds = new Dictionary<AssignerRegularity, FileStorageFileId>();

    /// <summary>
    /// Registers the default file id for a regularity.
    /// </summary>
    /// <param name="regularity">The regularity.</param>
    /// <param name="fileId">The file identifier.</param>
    public static void RegisterDefaultFileIdForRegularity(AssignerRegularity regularity, FileStorageFileId fileId)
    {
      lock (defaultFileIds)
      {
        // The first registration wins. A second call for the same regularity is logged and
        // ignored, so the stored id is never replaced.
        if (defaultFileIds.ContainsKey(regularity))
        {
          Trace.TraceEvent(TraceEventType.Error, "RegisterDefaultFileIdForRegularity: Attempt to register duplicate entry for {0}", regularity);
        }
        else
        {
          defaultFileIds.Add(regularity, fileId);
        }
      }
    }

    /// <summary>
    /// Tries to get the default file id for regularity.
    /// </summary>
    /// <param name="regularity">The regularity.</param>
    /// <param name="fileId">The file identifier.</param>
    /// <returns></returns>
    public static bool TryGetDefaultFileIdForRegularity(AssignerRegularity regularity, out FileStorageFileId fileId)
    {
      lock (defaultFileIds)
      {
        return defaultFileIds.TryGetValue(regularity, out fileId);
      }
    }

    /// <summary>
    /// Gets the default file id for regularity.
    /// </summary>
    /// <param name="regularity">The regularity.</param>
    /// <returns></returns>
    public static FileStorageFileId GetDefaultFileIdForRegularity(AssignerRegularity regularity)
    {
      // This never fails. For an unregistered regularity it logs an error and returns Master, so a
      // caller cannot tell a real Master mapping from the fallback. Use TryGet when the difference
      // matters.
      FileStorageFileId fileId;
      if (!TryGetDefaultFileIdForRegularity(regularity, out fileId))
      {
        fileId = FileStorageFileId.Master;
        Trace.TraceEvent(TraceEventType.Error, "GetDefaultFileIdForRegularity called with unregistered regularity {0}", regularity);
      }
      return fileId;
    }
  }
}
