/*
 * Forwards drive-space change notifications from the disk manager to every display attached to
 * this assigner function. The constructor subscribes to DriveSpaceChanged before requesting an
 * update, so the result of that request can reach the handler; input from displays does nothing.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Platform.FileSystem;

namespace PRIRORA.ProjectLib
{
    public class DriveSpaceInfoAssignerFunction : AssignerFunction
    {
        public DriveSpaceInfoAssignerFunction(string name)
            : base(name, AssignerRegularity.P5_Always, 0, 0, DisplayAs.None, null, InputValidity.NotGreyed, OutputValidity.NotGreyed, DisplayUnits.None, LedColourType.Normal, true)
        {
            FileSystemFuncs.DiskMgr.DriveSpaceChanged += OnDriveSpaceChanged;
            FileSystemFuncs.DiskMgr.UpdateDriveSpace(true);
        }

        private void OnDriveSpaceChanged(object sender, DriveSpaceInfoValueEventArgs e)
        {
            // A failure while sending to displays is written to the console and swallowed, so it
            // does not propagate into the disk manager's event raise.
            try
            {
                SendToDisplays(e);
            }
            catch (Exception ex)
            {
                Console.WriteLine(@"OnDriveSpaceChanged: Exception {0}", ex);
            }
        }

        // Not Used.
        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
