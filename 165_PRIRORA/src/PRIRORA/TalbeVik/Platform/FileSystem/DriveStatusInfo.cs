/*
 * Pairs a DriveInfo with its readiness, drive type and a user-facing name; one constructor takes
 * these from the DriveInfo, the other copies another instance field by field.
 */
using System.IO;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    public class DriveStatusInfo
    {
        private DriveInfo m_DI;
        private bool isAvailable;
        private string userName;
        private DriveType addedDriveType;

        public DriveStatusInfo(DriveInfo d)
        {
            SystemDriveInfo = d;
            // IsReady is read only once here, so IsAvailable keeps that value until a caller sets
            // it; UserName stays null until assigned.
            IsAvailable = d.IsReady;
            AddedDriveType = d.DriveType;
        }

        public DriveStatusInfo(DriveStatusInfo other)
        {
            // The copy refers to the same DriveInfo object rather than a new one.
            SystemDriveInfo = other.SystemDriveInfo;
            UserName = other.UserName;
            IsAvailable = other.IsAvailable;
            AddedDriveType = other.AddedDriveType;
        }
        public DriveInfo SystemDriveInfo
        {
            get { return m_DI; }
            set { m_DI = value; }
        }

        public bool IsAvailable
        {
            get { return isAvailable; }
            set { isAvailable = value; }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public DriveType AddedDriveType
        {
            get { return addedDriveType; }
            private set { addedDriveType = value; }
        }
    }
}
