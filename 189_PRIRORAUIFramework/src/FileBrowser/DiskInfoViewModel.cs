/*
 * View model exposing a disk's path, display name, space usage and free-space text to data
 * binding, with a two-line label built from the name and path.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
    public class DiskInfoViewModel : ViewModel
    {
        private double spaceUsage;
        private string freeSpaceMegabytesStr;
        private string displayName;
        private string systemPath;

        /// <summary>
        /// The path is set only here, since SystemPath has a private setter.
        /// </summary>
        protected DiskInfoViewModel(string path)
        {
            SystemPath = path;
        }

        public double SpaceUsage
        {
            get
            {
                return spaceUsage;
            }
            set
            {
                // These setters raise PropertyChanged on every assignment, even when the value is
                // unchanged.
                spaceUsage = value;
                OnPropertyChanged("SpaceUsage");
            }
        }

        public string FreeSpaceMegabytesStr
        {
            get
            {
                return freeSpaceMegabytesStr;
            }
            set
            {
                freeSpaceMegabytesStr = value;
                OnPropertyChanged("FreeSpaceMegabytesStr");
            }
        }

        public string DisplayName
        {
            get
            {
                return displayName;
            }
            set
            {
                displayName = value;
                OnPropertyChanged("DisplayName");
                // DrivePathAndName is computed from DisplayName, so bindings to it are refreshed
                // here as well.
                OnPropertyChanged("DrivePathAndName");
            }
        }

        public string DrivePathAndName
        {
            get
            {
                // For example, DisplayName "Data" and SystemPath "D:\" give "Data" and "(D:\)" on
                // separate lines.
                return DisplayName + "\n(" + SystemPath + ")";
            }
        }

        public string SystemPath { get => systemPath; private set => systemPath = value; }
    }
}
