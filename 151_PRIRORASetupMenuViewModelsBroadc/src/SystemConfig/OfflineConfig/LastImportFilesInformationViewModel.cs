/*
 * Holds the last imported file name, without folder or extension, for each of three client data
 * types, and exposes one bindable property per type. SetLastImportFileInfo writes each command's
 * name into a dictionary pre-filled in the constructor, and any change raises notifications for
 * all three properties. A type outside the three registered ones throws InvalidOperationException
 * on both read and write.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.OfflineConfig;
using System.IO;
using PRIRORA.UtilsLib;
using PRIRORA.TempestUtils;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig.OfflineConfig
{
    public class LastImportFilesInformationViewModel : UIFramework.ViewModel
    {
        private readonly Dictionary<ClientDataType, string> lastImportNames = new Dictionary<ClientDataType, string>();
        /// <summary>
        /// Visible in development mode or when not on a console; read once at construction.
        /// </summary>
        private readonly bool filesInfoVisible = UtilsLib.ProcessUtil.IsInDevelopmentMode || !PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole;

        public LastImportFilesInformationViewModel()
        {
            // Pre-registering these keys is what makes reads and writes for these types legal.
            // Each type starts with an empty name.
            lastImportNames[ClientDataType.AudioDatabase] = "";
            lastImportNames[ClientDataType.TempestEngine] = "";
            lastImportNames[ClientDataType.ControlSurface] = "";
        }

        public bool FilesInfoVisible { get { return filesInfoVisible; } }

        
        public string LastIoDatabaseImportName { get { return GetLastImportName(ClientDataType.AudioDatabase); } }

        
        public string LastTempestEngineImportName { get { return GetLastImportName(ClientDataType.TempestEngine); } }

        
        public string LastSurfaceImportName { get { return GetLastImportName(ClientDataType.ControlSurface); } }

        public void SetLastImportFileInfo(List<OfflineConfigCmdData> importCmdData)
        {
            foreach (var cmdData in importCmdData)
            {
                // For example, a FilePath of configs\desk.cfg is stored as desk. Entries are
                // applied in order, so an unregistered type throws after the earlier entries have
                // already been stored.
                SetLastImportName(cmdData.DataType, Path.GetFileNameWithoutExtension(cmdData.FilePath));
            }
        }

        private void SetLastImportName(ClientDataType dataType, string fileName)
        {
            if (lastImportNames.ContainsKey(dataType))
            {
                // An unchanged name raises no notification.
                if (!Equals(lastImportNames[dataType], fileName))
                {
                    lastImportNames[dataType] = fileName;
                    RaiseLastImportNamesChanged();
                }
            }
            else
            {
                throw new System.InvalidOperationException("This ClientDataType is not registered: " + dataType);
            }
        }

        private string GetLastImportName(ClientDataType dataType)
        {
            if (lastImportNames.ContainsKey(dataType))
            {
                return lastImportNames[dataType];
            }
            else
            {
                throw new System.InvalidOperationException("This ClientDataType is not registered: " + dataType);
            }
        }

        private void RaiseLastImportNamesChanged()
        {
            // All three are raised together because the method does not know which type changed.
            OnPropertyChanged("LastIoDatabaseImportName");
            OnPropertyChanged("LastTempestEngineImportName");
            OnPropertyChanged("LastSurfaceImportName");
        }
    }
}
