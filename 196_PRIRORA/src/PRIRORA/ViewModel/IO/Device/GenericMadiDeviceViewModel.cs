/*
 * Device view model for a generic MADI device. It adds nothing to DeviceViewModelBase except fixed
 * banner and icon image paths, one of each for the 48000 rate and one of each for the 96000 rate.
 */
#region Using Directives


using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner;

#endregion

namespace PRIRORA.ViewModel.IO.Device
{
    public class GenericMadiDeviceViewModel : DeviceViewModelBase
    {
        #region Constructor

        public GenericMadiDeviceViewModel(IHostsDevices devicesHost, DeviceSettings settings)
            : base(devicesHost, settings)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The paths are relative and use backslash separators. The 48000 images carry 64 in their
        /// file names and the 96000 images carry 32.
        /// </summary>
        public string Rate48000BannerImage
        {
            get { return @"Common\Banners\Generic-MADI-64-ban.png"; }
        }

        public string Rate96000BannerImage
        {
            get { return @"Common\Banners\Generic-MADI-32-ban.png"; }
        }

        public string Rate48000IconImage
        {
            get {
                return @"Common\Icons\Generic-MADI-64.png";
            }
        }

        public string Rate96000IconImage {
            get { return @"Common\Icons\Generic-MADI-32.png"; }
        }
        #endregion
    }
}
