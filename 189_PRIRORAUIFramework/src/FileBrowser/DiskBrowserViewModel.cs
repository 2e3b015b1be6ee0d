/*
 * Keeps the list of disks shown in one browser pane, the selected disk and each disk's free-space
 * figures. Update replaces the list inside UpdateUI, gives every disk the shared select command,
 * takes the first disk flagged Selected as SelectedDisk and reapplies the stored space info.
 * UpdateDiskSpace stores the latest space info and writes it onto disks whose SystemPath matches.
 * Because the info is stored, figures that arrive before a disk list are still applied when Update
 * runs later. Running the select command on a disk marks it Selected and passes it, with the pane,
 * to SelectedDiskHandler.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.GUIUtils.HelperClasses;

namespace PRIRORA.UIFramework.FileBrowser
{
    public class DiskBrowserViewModel : ViewModel
    {
        #region constructor / destructor
        public DiskBrowserViewModel(BrowserPaneType browserPane)
        {
            freeSpaceMegabytesSuffix = "M";
            BrowserPaneValue = browserPane;

            AvailableDisks = new RangeEnabledObservableCollection<SelectableDiskInfoViewModel>();

            // One command instance serves every disk, so the disk itself must arrive as the
            // command parameter for SelectDrive to know which one was chosen.
            selectDiskCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = ExecuteSelectDrive,
            };
        }

        #endregion
        #region public properties

        public BrowserPaneType BrowserPane
        {
            get { return this.BrowserPaneValue; }
        }

        public bool InputEnabled
        {
            get
            {
                return this.inputEnabled;
            }
            set
            {
                if (this.inputEnabled != value)
                {
                    this.inputEnabled = value;
                    this.OnPropertyChanged("InputEnabled");
                }
            }
        }

        public RangeEnabledObservableCollection<SelectableDiskInfoViewModel> AvailableDisks
        {
            get
            {
                return this.availableDisks;
            }
            private set
            {
                this.availableDisks = value;
            }
        }

        public SelectableDiskInfoViewModel SelectedDisk
        {
            get
            {
                return this.selectedDiskValue;
            }
            private set
            {
                this.selectedDiskValue = value;
                this.OnPropertyChanged("SelectedDisk");
            }
        }

        #endregion

        #region public methods

        public void Update(List<SelectableDiskInfoViewModel> disks)
        {
            this.UpdateUI(() =>
            {
                disks.ForEach(disk => disk.SelectDriveCommand = selectDiskCommand);
                AvailableDisks.ClearAndAddRange(disks);
                this.OnPropertyChanged("AvailableDisks");
                // SelectedDisk becomes null when the list is empty or no disk is flagged Selected.
                this.SelectedDisk = disks.FirstOrDefault(x => x.Selected);
                // The new disk objects carry no space figures of their own, so the last stored
                // info is written onto them here rather than waiting for the next UpdateDiskSpace.
                this.DiskSpaceUpdated();
            }, false);
        }

        private void SelectDrive(object p)
        {
            SelectableDiskInfoViewModel newDrive = p as SelectableDiskInfoViewModel;

            // A parameter that is not a disk, or a disk that is already selected, is ignored.
            if (newDrive != null && !newDrive.Selected)
            {
                // The delegate is copied once so the null check and the call use the same value.
                DiskSelectedDelegate selectedDiskHandler = SelectedDiskHandler;
                if (selectedDiskHandler != null)
                {
                    // Without a handler the disk is not marked Selected either. SelectedDisk is
                    // not changed here; it changes only when Update receives a new list.
                    newDrive.Selected = true;
                    selectedDiskHandler(BrowserPane, newDrive);
                }
            }
        }

        public void UpdateDiskSpace(DriveSpaceInfoValueEventArgs dsi)
        {
            // Stored so that a later Update can reapply it to a fresh disk list.
            driveSpaceInfos = dsi;
            DiskSpaceUpdated();
        }
        #endregion

        private static readonly SeverityTraceSource s_eventlog = new GuiSeverityTraceSource("DiskBrowserViewModel");

        /// <summary>
        /// SelectDrive does nothing until this is set.
        /// </summary>
        public DiskSelectedDelegate SelectedDiskHandler;

        private readonly string freeSpaceMegabytesSuffix;
        private readonly BrowserPaneType BrowserPaneValue;
        private bool inputEnabled;
        private RangeEnabledObservableCollection<SelectableDiskInfoViewModel> availableDisks;
        private readonly ICommand selectDiskCommand;
        private SelectableDiskInfoViewModel selectedDiskValue;
        private DriveSpaceInfoValueEventArgs driveSpaceInfos;

        private void DiskSpaceUpdated()
        {
            if (driveSpaceInfos != null)
            {
                foreach (DriveSpaceInfoValueEventArgs.DriveSpaceInfo info in driveSpaceInfos.DriveSpaceInfos)
                {
                    // Disks are matched by exact string equality of SystemPath and DriveName;
                    // entries with no matching disk are skipped.
                    SelectableDiskInfoViewModel disk = AvailableDisks.FirstOrDefault(x => x.SystemPath == info.DriveName);

                    if (disk != null)
                    {
                        // The byte count is divided by 1,048,576 and then suffixed, e.g. 5,242,880
                        // available bytes become "5M".
                        disk.FreeSpaceMegabytesStr = $"{info.DriveAvailableSpace / (1024 * 1024)}{freeSpaceMegabytesSuffix}";
                        // This is the available fraction, e.g. 25 of 100 gives 0.25; because both
                        // sides are converted to double, a zero capacity yields Infinity or NaN
                        // rather than an exception.
                        disk.SpaceUsage = (double)info.DriveAvailableSpace / (double)info.DriveCapacity;
                    }
                }
            }
        }

        private void ExecuteSelectDrive(object parameter)
        {
            this.SelectDrive(parameter);
        }
    }
}
