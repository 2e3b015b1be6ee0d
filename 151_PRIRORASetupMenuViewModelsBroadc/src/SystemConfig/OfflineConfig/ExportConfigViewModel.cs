/*
 * Builds the export panel's state: a file name root that falls back to a timestamp when blank, a
 * save-file validation rule whose suffix follows the selected client data type, and a command that
 * passes the current type and name to the offline config handler. The suffix depends on two
 * inputs, the extension table from SetClientFileExtensions and the type from OnClientScopeChanged.
 * Each entry point recomputes the suffix, so the two may arrive in either order. After each export
 * the name is cleared, so the next read produces a fresh timestamp.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Controls;
using System.Globalization;
using System.Linq;
using PRIRORA.NetworkTypes.OfflineConfig;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework.FileBrowser;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig.OfflineConfig
{
    public class ExportConfigViewModel : UIFramework.ViewModel
    {
        private readonly IHandlesOfflineConfigRequests handler;

        /// <summary>
        /// A single rule instance is shared by ExportFileNameValidatationRule and the
        /// ExportFileNameValidationRules list, so a suffix change made on it is seen through both.
        /// </summary>
        private readonly SaveFileValidationRule exportFileNameValidationRule = new SaveFileValidationRule();

        ClientDataType clientDataType;

        string exportFileNameRootStr;
        bool exportCmdIsVisible;
        private List<Tuple<ClientDataType, string>> clientFileExtensions = new List<Tuple<ClientDataType, string>>();
        private readonly List<ValidationRule> exportFileNameValidationRules;
        private ICommand exportCommand;

        public ExportConfigViewModel( IHandlesOfflineConfigRequests handler)
        {
            this.handler = handler;
            ExportCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = OnExportCommand
            };
            // Computed once at construction: the command is shown only on a console, when
            // pretending to be on one, or in development mode.
            ExportCmdIsVisible = ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole ||
                                 UtilsLib.ProcessUtil.IsInDevelopmentMode;
            exportFileNameValidationRules = new List<ValidationRule> { ExportFileNameValidatationRule };
        }

        
        public bool ExportCmdIsVisible
        {
            get { return exportCmdIsVisible; }
            private set { exportCmdIsVisible = value; }
        }

        
        public bool ExportCmdEnabled { get { return true; } }

        
        public string ExportFileNameRootStr
        {
            get
            {
                // A null, empty or all-whitespace value counts as unset, so bindings see the
                // default timestamp name instead.
                if (!String.IsNullOrWhiteSpace(exportFileNameRootStr))
                {
                    return exportFileNameRootStr;
                }
                else
                {
                    return GetDefaultExportFileName();
                }
            }
            set
            {
                exportFileNameRootStr = value;
                OnPropertyChanged("ExportFileNameRootStr");
            }
        }

        
        public SaveFileValidationRule ExportFileNameValidatationRule { get { return exportFileNameValidationRule; } }

        
        public List<ValidationRule> ExportFileNameValidationRules
        {
            get
            {
                return exportFileNameValidationRules;
            }
        }

        
        public string GetDefaultExportFileName()
        {
            // Invariant culture keeps the digits and separators independent of the user's locale.
            // The pattern gives the year, day, month without a leading zero, then the hours,
            // minutes and seconds of local time.
            return DateTime.Now.ToString("yyyy-dd-M--HH-mm-ss", CultureInfo.InvariantCulture);
        }

        public void SetClientFileExtensions(List<Tuple<ClientDataType, string>> newExtns)
        {
            clientFileExtensions = newExtns;
            UpdateSaveFileSuffix();
        }

        public void OnClientScopeChanged(object sender, ClientDataTypeEventArgs e)
        {
            clientDataType = e.DataType;
            UpdateSaveFileSuffix();
        }

        private void UpdateSaveFileSuffix()
        {
            // If several tuples share the type, the first one wins. With no match, or before any
            // extensions are set, the suffix is empty.
            var extension = clientFileExtensions.FirstOrDefault(IsCurrentClientType);
            ExportFileNameValidatationRule.SaveFileSuffix = (extension == null) ? string.Empty : extension.Item2;
        }

        
        public ICommand ExportCommand
        {
            get { return exportCommand; }
            private set
            {
                exportCommand = value;
            }
        }

        private void DoExport()
        {
            if (ExportCmdEnabled)
            {
                // The handler gets a one-item list holding only the current client type, and the
                // getter's value, so a blank name exports under a timestamp.
                handler.DoOfflineConfigExport(new List<ClientDataType> { clientDataType }, ExportFileNameRootStr);
                // Clearing the name raises the change notification and makes the getter fall back
                // to a new timestamp for the next export.
                ExportFileNameRootStr = "";
            }
        }

        private void OnExportCommand(object parameter)
        {
            DoExport();
        }

        private bool IsCurrentClientType(Tuple<ClientDataType, string> extension)
        {
            return extension.Item1 == clientDataType;
        }
    }
}
