/*
 * Owns the shared "IODevice" command level. Once every IDeviceCommand export has been imported,
 * each one's command is built and added under this level. The level itself joins the root only
 * when AddToLevel is called.
 */
using PRIRORA.DraneNo.IODevice.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib.Platform.Composition;
using System.ComponentModel.Composition;

namespace DraneNo.IODevice
{
    [Export(typeof(ICommand))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    sealed class IODeviceCommandLevel : InitComponentImporter<IDeviceCommand>, ICommand
    {
        private readonly CmdLevel ioDeviceLevel =
            new CmdLevel("IODevice", "Dante I/O Device diagnostics.");

        public CmdLevel IODeviceLevel
        {
            get { return ioDeviceLevel; }
        }

        /// <summary>
        /// This runs after imports are satisfied, so Components holds every export. It is read only
        /// after the base handler has run.
        /// </summary>
        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();
            foreach (IDeviceCommand component in this.Components)
            {
                ioDeviceLevel.AddCmd(component.BuildCmd());
            }
        }

        #region ICommand Members

        void ICommand.AddToLevel(CmdLevel rootLevel)
        {
            rootLevel.AddCmd(ioDeviceLevel);
        }

        #endregion
    }
}
