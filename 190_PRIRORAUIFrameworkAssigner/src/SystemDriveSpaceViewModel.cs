/*
 * Keeps the latest drive space info received as a display value and republishes it through
 * PropertyChanged and the DriveSpacedChanged handler. A lazily created shared instance is
 * available through Instance, though the public constructor still allows separate instances.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class SystemDriveSpaceViewModel : AssignerControlViewModel
    {
        private DriveSpaceInfoValueEventArgs _currentDriveSpaceValues;
        public DriveSpaceInfoValueEventArgs CurrentDriveSpaceValues
        {
            get { return _currentDriveSpaceValues; }
            private set
            {
                // There is no equality check, so every display of drive space args notifies, even
                // when the figures are unchanged.
                _currentDriveSpaceValues = value;
                OnPropertyChanged("CurrentDriveSpaceValues");
                DriveSpacedChanged?.Invoke(this, _currentDriveSpaceValues);
            }
        }

        public EventHandler<DriveSpaceInfoValueEventArgs> DriveSpacedChanged;

        protected override void HandleDisplay(ValueEventArgs e)
        {
            try
            {
                var driveSpaceInfoValueEventArgs = e as DriveSpaceInfoValueEventArgs;
                if (driveSpaceInfoValueEventArgs != null)
                {
                    CurrentDriveSpaceValues = driveSpaceInfoValueEventArgs;
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown while notifying, including those from subscribers, are traced
                // as errors and not rethrown, so they do not escape the display call.
                AssignerControlBuilderViewModel.Trace.TraceEvent(TraceEventType.Error, 0, "SystemDriveSpaceViewModel.HandleDisplay exception {0}", ex);
            }
        }

        public SystemDriveSpaceViewModel()
        {
        }

        #region Singleton implementation

        private static readonly Lazy<SystemDriveSpaceViewModel> Lazy = new Lazy<SystemDriveSpaceViewModel>(() => new SystemDriveSpaceViewModel());

        public static SystemDriveSpaceViewModel Instance
        {
            get { return Lazy.Value; }
        }

        #endregion
    }
}
