/*
 * Exports the 151 card firmware files to a removable drive when the user presses the momentary
 * control for a Blacklight port. Input finds the first removable drive and creates the export
 * folder under the product's export root. It then picks the file set for the broadcast or live
 * product family and copies each file from the executable's update folder. Progress is reported to
 * the displays as popup messages.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;

namespace AudioEngine
{
  internal class External151CardUpdateFunction : AssignerFunction
  {
    const string VersionExportFolder = @"Firmware\D151";

    /// <summary>
    /// Function index 0: there is one such control per port, not one per card slot.
    /// </summary>
    public External151CardUpdateFunction(External151Card container) :
      base(
           "External151CardFirmwareUpdate",
           AssignerRegularity.BlacklightPort,
           AssignerRegularityHelper.ToRegular(AssignerRegularity.BlacklightPort, container.BlacklightPortIndex),
           0,
           DisplayAs.MOMENTARY,
           null,
           InputValidity.ANY,
           OutputValidity.ANY,
           DisplayUnits.NO_UNITS,
           LedColourType.NONE,
           true)
    {
    }

    static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("External151CardUpdateFunction", SourceLevels.Information);

    protected override void Input(ValueEventArgs e)
    {
      TraceSource.TraceEvent(TraceEventType.Information, 0, "User requested D151 card firmware export.");
      // The popup opens as running at 0%, and every exit path below sends a non-running message
      // that ends it.
      ProgressCallback(true, "Beginning D151 firmware export", 0);
      DriveInfo removableDrive = DriveInfo.GetDrives().FirstOrDefault(x => x.DriveType == System.IO.DriveType.Removable);
      if (removableDrive == null)
      {
        ProgressCallback(false, "Could not find a removable drive to export to", 0);
        return;
      }

      try
      {
        // The folder constant contains a backslash, so on Windows the files land two levels down,
        // in Firmware and then D151, beneath the export root.
        string driveExportDirectory = Path.Combine(removableDrive.Name, SystemFilePaths.ProductExportRootDirName, VersionExportFolder);
        if (!Directory.Exists(driveExportDirectory))
        {
          Directory.CreateDirectory(driveExportDirectory);
        }

        string[] filesList;
        if (Options.Options.IsBroadcastFamily)
        {
          filesList = new[]
                      {
                        External151CardFirmwareController.POF_FILE_NAME_151,
                        External151CardFirmwareController.VERSION_FILE_NAME_151,
                        External151CardFirmwareController.DNT_FILE_NAME_NSRC_151,
                        External151CardFirmwareController.DNT_VERSION_FILE_NAME_NSRC_151,
                        External151CardFirmwareController.DNT_FILE_NAME_SRC_151,
                        External151CardFirmwareController.DNT_VERSION_FILE_NAME_SRC_151,
                      };
        }
        else if (Options.Options.IsLiveFamily)
        {
          filesList = new[]
                      {
                        External151CardFirmwareController.POF_FILE_NAME_151,
                        External151CardFirmwareController.VERSION_FILE_NAME_151,
                        External151CardFirmwareController.DNT_FILE_NAME_BLII_BRIDGE_151,
                        External151CardFirmwareController.DNT_VERSION_FILE_NAME_BLII_BRIDGE_151,
                        External151CardFirmwareController.DNT_FILE_NAME_XL_BRIDGE_151,
                        External151CardFirmwareController.DNT_VERSION_FILE_NAME_XL_BRIDGE_151,
                      };
        }
        else
        {
          // With neither family set, no files are copied, yet the export still reports finished at
          // 100%.
          filesList = new string[] { };
        }

        foreach (string file in filesList)
        {
          string srcFile = Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, External151CardFirmwareController.UPDATE_FOLDER_NAME_151, file);
          string dstFile = Path.Combine(driveExportDirectory, file);
          // File.Copy without the overwrite flag throws when the target exists, so an older copy
          // is deleted first.
          if (File.Exists(dstFile))
          {
            File.Delete(dstFile);
          }

          File.Copy(srcFile, dstFile);
        }

        ProgressCallback(false, "Firmware export finished", 100);
      }
      catch (Exception e1)
      {
        // A missing source file or any IO error lands here; files copied before the failure stay
        // on the drive.
        ProgressCallback(false, "Firmware export failed", 0);
        TraceSource.TraceEvent(TraceEventType.Error, 0, "Could not export firmware with {0}", e1);
      }
    }

    void ProgressCallback(bool running, string text, int percent)
    {
      SendToDisplays(new ProgressPopupValueEventArgs(running, text, percent, null));
    }
  }
}
