using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.FileAssignerArgs.Display.Metadata;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.FileBrowser
{
    /// <summary>
    /// FsNodeViewModelCreator which create FileSystemNodeViewModel and fill it with FileMetadata which has all file related extra information. 
    /// All other FsNodeViewModelCreators should be derived from this class.
    /// By default it will create FsNodeMetadataViewModel metadata for DirItems. For special cases; create new class which override
    /// MakeMetaDataVm function accordingly and make sure that for each different FileMetadata types, make sure you are adding a new instance to the FileMetadata outwards.
    /// E.g. Show File Load; Display  
    /// </summary>
    public class FsNodeViewModelCreator
    {
        public FsNodeViewModelCreator()
        {
        }

        /// <summary>
        /// Create a list of FileSystemNodeViewModels
        /// </summary>
        public List<FileSystemNodeViewModel> MakeFsNodeVms(IEnumerable<DirItem> dirItems)
        {
            return dirItems.Select(MakeFsNodeViewModel).ToList();
        }

        /// <summary>
        /// Make a list of FileSystemNodeViewModels, which are CheckableFileSystemNodeViewModels
        /// </summary>
        public List<CheckableFileSystemNodeViewModel> MakeSelectableFsNodeVms(IEnumerable<DirItem> dirItems)
        {
            return dirItems.Select(MakeSelectableFsNodeViewModel).ToList();
        }
        
        /// <summary>
        /// Make a FileSystemNodeViewModel
        /// </summary>
        public FileSystemNodeViewModel MakeFsNodeViewModel(DirItem dirItem)
        {
            return new FileSystemNodeViewModel(dirItem, MakeMetaDataVm(dirItem));
        }

        /// <summary>
        /// Make a Selectable FileSystemNodeViewModel (i.e. CheckableFileSystemNodeViewModel)
        /// </summary>
        public CheckableFileSystemNodeViewModel MakeSelectableFsNodeViewModel(DirItem dirItem)
        {
            return new CheckableFileSystemNodeViewModel(dirItem, MakeMetaDataVm(dirItem));
        }

        /// <summary>
        /// This function can be overridden by derived classes in special cases
        /// </summary>
        protected virtual FsNodeMetadataViewModel MakeMetaDataVm(DirItem dirItem)
        {
            return new FsNodeMetadataViewModel(dirItem.ItemMetaData);
        }
    }

    /// <summary>
    /// Summary text is the description of the client type, set once at construction.
    /// </summary>
    public class OfflineConfigFsNodeMetadataViewModel : FsNodeMetadataViewModel
    {
        public OfflineConfigFsNodeMetadataViewModel(OfflineConfigFileMetadata metadata) : base(metadata)
        {
            this.SetFileSummary(metadata.ClientType.ToDescription());
        }

        /// <summary>
        /// Null if the original metadata is not an OfflineConfigFileMetadata, and then ClientType
        /// and ClientName throw.
        /// </summary>
        public PRIRORA.NetworkTypes.FileAssignerArgs.Display.Metadata.OfflineConfigFileMetadata OlcMetadata => this.OriginalMetadata as PRIRORA.NetworkTypes.FileAssignerArgs.Display.Metadata.OfflineConfigFileMetadata;
        public ClientDataType ClientType { get { return OlcMetadata.ClientType; } }
        public string ClientName { get { return OlcMetadata.ClientName; } }
    }

    public class OfflineConfigFsNodeViewModelCreator : FsNodeViewModelCreator
    {
        public OfflineConfigFsNodeViewModelCreator()
        {
        }

        protected override FsNodeMetadataViewModel MakeMetaDataVm(DirItem dirItem)
        {
            // Other metadata types fall back to the generic metadata view model, so mixed
            // directories still get a metadata view model for every item.
            if (dirItem.ItemMetaData is OfflineConfigFileMetadata ocMetadata)
                return new OfflineConfigFsNodeMetadataViewModel(ocMetadata);
            return base.MakeMetaDataVm(dirItem);
        }
    }

    /// <summary>
    /// For showfile the FsNodeViewModelCreator for the DirItems
    /// </summary>
    public class ShowfileFsNodeViewModelCreator : FsNodeViewModelCreator
    {
        public ShowfileFsNodeViewModelCreator()
        {
        }

        /// <summary>
        /// Directories only get the copied metadata; files also get version, model and sample-rate
        /// text.
        /// </summary>
        protected override FsNodeMetadataViewModel MakeMetaDataVm(DirItem dirItem)
        {
            var metadataVm = new FsNodeMetadataViewModel();

            metadataVm.Update(dirItem.ItemMetaData);

            if (!dirItem.IsDirectoryType)
            {
                metadataVm.SetFileInformation(GetVersionShortInfo(dirItem));
                metadataVm.SetFileSummary(dirItem.ItemMetaData.ModelStr + "   " + dirItem.ItemMetaData.SampleRateStr);
            }

            return metadataVm;
        }

        string GetVersionShortInfo(DirItem dirItem)
        {
            string fileVersionSuffix = "";
            // System template items leave out the software version text.
            if (!dirItem.ItemMetaData.IsSystemTemplateItem)
                fileVersionSuffix = FileVersionInfo(dirItem.ItemMetaData.SystemVersionInfo);

            return fileVersionSuffix + "   Model: " + dirItem.ItemMetaData.ModelStr + "   Sample rate: " + dirItem.ItemMetaData.SampleRateStr;
        }

        /// <summary>
        /// Takes everything from the first digit onwards, with newlines removed. For example,
        /// "Version\n 1.2.3 " becomes "Software Version: 1.2.3"; with no digit it gives "Software
        /// Version: Unknown".
        /// </summary>
        string FileVersionInfo(string info)
        {
            //Extract the version string from the system version info string and build up new short version string
            string softwareVersionString = "Unknown";
            info = info.Replace("\n", "");
            int firstChar = info.IndexOfAny("01234567890".ToCharArray());

            if (firstChar > -1)
            {
                softwareVersionString = info.Substring(firstChar);
                softwareVersionString = softwareVersionString.TrimEnd();
            }

            return "Software Version: " + softwareVersionString;
        }
    }

    /// <summary>
    /// For PresetView the FsNodeViewModelCreator for the DirItems
    /// </summary>
    public class PresetFsNodeViewModelCreator : FsNodeViewModelCreator
    {
        public PresetFsNodeViewModelCreator()
        {
        }

        /// <summary>
        /// Any exception is logged to the console and the partly filled view model is still
        /// returned, so one bad preset does not stop the directory from being listed.
        /// </summary>
        protected override FsNodeMetadataViewModel MakeMetaDataVm(DirItem dirItem)
        {
            var metadataVm = new FsNodeMetadataViewModel();

            try
            {
                metadataVm.Update(dirItem.ItemMetaData);

                string serFileType = "";

                if (dirItem.ItemMetaData is FxSlotPresetFileMetadata metaDataFx)
                {
                    serFileType = PRIRORA.DisplayUtils.EffectsRackTypeNames.FullDisplayName(metaDataFx.SavedEffectsRackSlotType);
                }

                // Checked after the FX slot case, so an item matching both types gets "FX Rack
                // Preset".
                if (dirItem.ItemMetaData is FxRackSlotPresetFileMetadata metaDataRack)
                {
                    var numRacks = metaDataRack.NumSavedRackPresets;
                    var numSlots = metaDataRack.NumSavedSlotPresets;

                    serFileType = "FX Rack Preset";
                }

                metadataVm.SetFileInformation(serFileType);
                metadataVm.SetFileSummary(serFileType);

            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine($"PresetFsNodeViewModelCreator exception during MakeMetaDataVm {ex}");
            }

            return metadataVm;
        }
    }
}
