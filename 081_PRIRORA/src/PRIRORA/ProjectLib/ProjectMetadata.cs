using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using DisplayNames = PRIRORA.DisplayUtils.DisplayNames.SampleRateDisplayNames;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// An object that is serialized into the archive, which may then be read by a project data file browser.
    /// Major and Minor Versions should be changed for any changes in the serializable members!
    /// </summary>
    public class ProjectMetadata : FileSerializableObject<ProjectMetadata>
    {
        public const int CurrentProjMajorVersion = 5;
        public const int CurrentProjMinorVersion = 0;

        #region Construction

        public ProjectMetadata()
        {
            SavedClients = new List<ProxyClientDetails>();
        }

        /// <summary>
        /// Use when saving a new file only
        /// </summary>
        /// <param name="model"></param>
        /// <param name="sRate"></param>
        public ProjectMetadata(Model model, SampleRate sRate)
        {
            SavedClients = new List<ProxyClientDetails>();
            SystemModel = model;
            SystemSampleRate = sRate;

            SystemModelStr = EnumExtensions.ToDescription(model);
            SystemSampleRateStr = DisplayNames.ToDisplayName(sRate);
            SystemInfoStr = MakeSystemInfoStr(SystemModelStr, SystemSampleRateStr);
        }

        public ProjectMetadata(ProjectMetadata other)
        {
            FullPathOnDisk = other.FullPathOnDisk;
            SystemModel = other.SystemModel;
            SystemSampleRate = other.SystemSampleRate;
            MajorVersion = other.MajorVersion;
            MinorVersion = other.MinorVersion;
            this.SystemSoftwareVersionsStr = other.SystemSoftwareVersionsStr;
            this.DspSoftwareVersionStr = other.DspSoftwareVersionStr;
            this.FirmwareVersionStr = other.FirmwareVersionStr;
            IsTemplateFile = other.IsTemplateFile;
            SavedClients = other.SavedClients;
            LastSavedTime = other.LastSavedTime;

            SystemInfoStr = other.SystemInfoStr;
        }
        #endregion

        /// <summary> The path to the project on disk </summary>
        public string FullPathOnDisk { get; set; }
        /// <summary> The name of the project on disk </summary>
        public string Name
        {
            get
            {
                if (FullPathOnDisk == null)
                    return "Not Set";
                
                return Path.GetFileNameWithoutExtension(FullPathOnDisk);
            }
        }
        /// <summary> Getter/setter for the SystemModel </summary>
        public Model SystemModel { get; set; }
        /// <summary> The model of the system this project is saved as </summary>
        public string SystemModelStr { get; set; }

        /// <summary> Getter/setter for the system sample rate </summary>
        public SampleRate SystemSampleRate { get; set; }
        /// <summary> The sample rate of the system this project is saved as </summary>
        public string SystemSampleRateStr { get; set; }

        /// <summary> Getter/setter for the major Tempest version that this project was saved with. Major versions will break incompatibility. </summary>
        public int MajorVersion { get; set; }
        /// <summary> Getter/setter for the minor Tempest version that this project was saved with. Minor version changes will not break compatibility. </summary>
        public int MinorVersion { get; set; }

        /// <summary> Getter/setter for the system software version that this project was saved with. The string could have newlines. </summary>
        public string SystemSoftwareVersionsStr { get; set; }
        /// <summary> Getter/setter for a DSP's software version that this project was saved with. The string could have newlines. </summary>
        public string DspSoftwareVersionStr { get; set; }
        /// <summary> Getter/setter for a Modules' Firmware's software version that this project was saved with. The string could have newlines.</summary>
        public string FirmwareVersionStr { get; set; }

        /// <summary> The system information string: model and sample rate. </summary>
        public string SystemInfoStr { get; set; }

        /// <summary> Getter/setter for whether this file is a system template, or user project </summary>
        public bool IsTemplateFile { get; set; }

        /// <summary> Getter/setter for the proxy clients that this project was saved with </summary>
        public List<ProxyClientDetails> SavedClients { get; set; }

        /// <summary> Getter/setter for the last saved time </summary>
        public DateTime LastSavedTime { get; set; }

        #region Utilities

        public static string MakeSystemInfoStr(string modelStr, string sRateStr) => $"Model: {modelStr}    Sample rate: {sRateStr}";

        public override string ToString()
        {
            StringBuilder theBuilder = new StringBuilder();
            theBuilder.AppendLine("Path=" + FullPathOnDisk);
            theBuilder.AppendFormat("Version={0}.{1}\n", MajorVersion, MinorVersion);
            return theBuilder.ToString();
        }

        public string ToLogString()
        {
            StringBuilder theBuilder = new StringBuilder();
            theBuilder.AppendFormat("Data=V{0}.{1} {2}, Saved on {3} ", MajorVersion, MinorVersion, SystemInfoStr, LastSavedTime);
            if (!string.IsNullOrWhiteSpace(this.SystemSoftwareVersionsStr))
                theBuilder.AppendFormat("SW info={0}", SystemSoftwareVersionsStr);
            return theBuilder.ToString();
        }

        public string ToDiagString()
        {
            StringBuilder theBuilder = new StringBuilder();

            theBuilder.AppendLine("Saved Path=" + FullPathOnDisk);
            theBuilder.AppendFormat("Version={0}.{1} Template={2}\n", MajorVersion, MinorVersion, IsTemplateFile);

            theBuilder.AppendLine("Saving system's software version strings:");
            theBuilder.AppendFormat("{0}", SystemSoftwareVersionsStr);
            theBuilder.AppendLine();
            theBuilder.AppendLine("Saving system's hardware details:");            
            theBuilder.AppendFormat("{0}", SystemModel);
            theBuilder.AppendLine();

            theBuilder.AppendLine("Clients:");
            foreach (ProxyClientDetails clientDetails in SavedClients)
                theBuilder.AppendLine("CLIENT: " + clientDetails?.ToString());

            return theBuilder.ToString();
        }
        #endregion
    }

    public class ArchiveNotes : FileSerializableObject<ArchiveNotes>
    {
        public ArchiveNotes()
        {
        }

        public string UserEditableNotes { get; set; }
    }

    /// <summary>
    /// This handles a Tempest 1.0.x archive from which we want to read metadata.
    /// Needed for the Project Browser.
    /// </summary>
    public sealed class LegacyMetadataSerializationBinder : System.Runtime.Serialization.SerializationBinder
    {
        #region Constructor

        public LegacyMetadataSerializationBinder()
        {
        }
        #endregion

        #region URL Type Binder URLs

        private const string clientDataTypeName = "PRIRORA.ProjectLib.ClientDataBehaviour";

        private static readonly HashSet<string> legacyProjectTypeNames = new HashSet<string>
        {
            "Project.ServerHelper",
            "Project.TextyFileInfo",
            "Project.BitmapDictionary",
            "Project.GroupSettings",
            "Project.ToolBarList",
            "Project.PathInfo"
        };
        #endregion

        private static readonly HashSet<string> legacyUtilsTypeNames = new HashSet<string>
        {
            "PRIRORA.TalbeVik.Tile",
            "PRIRORA.TalbeVik.Screen",
            "PRIRORA.TalbeVik.DSP",
            "PRIRORA.TalbeVik.HardwareConfiguration"
        };

        // The types a project info file holds: ProjectInfo, its fields' types, and the types the legacy names above map to.
        private static readonly HashSet<Type> allowedTypes = new HashSet<Type>
        {
            typeof(ProjectInfo), typeof(Guid), typeof(Model), typeof(ComponentType), typeof(ClientDataBehaviour),
            typeof(ClientInfo), typeof(List<ClientInfo>), typeof(ClientInfo[]),
            typeof(ProxyClientDetails), typeof(List<ProxyClientDetails>), typeof(ProxyClientDetails[]),
            typeof(PRIRORA.RalneRen.HardwareConfiguration), typeof(PRIRORA.RalneRen.Tile), typeof(PRIRORA.RalneRen.Screen)
        };

        /// <inherit/>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (legacyProjectTypeNames.Contains(typeName))
            {
                typeName = clientDataTypeName;
                assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;
            }
            else if (legacyUtilsTypeNames.Contains(typeName))
            {
                typeName = typeName.Replace("TalbeVik", "RalneRen");
                assemblyName = System.Reflection.Assembly.GetAssembly(new PRIRORA.RalneRen.HardwareConfiguration().GetType()).FullName;
            }
            Type type = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
            if (type == null || !allowedTypes.Contains(type))
                throw new System.Runtime.Serialization.SerializationException("Type " + typeName + " is not part of project metadata");
            return type;
        }
    }

    public static class MetadataUtils
    {
        /// <summary>
        /// Loads the metadata from whichever supported format exists in the directory, otherwise throws FileNotFoundException.
        /// </summary>
        /// <returns></returns>
        public static ProjectMetadata LoadMetadataFromDir(string dirPath)
        {
            LegacyProjectMetadataWrapper legacyFormatWrapper = new LegacyProjectMetadataWrapper();
            XmlMetadataWrapper xmlMetadataWrapper = new XmlMetadataWrapper();

            if (xmlMetadataWrapper.ExistsInDir(dirPath))
            {
                ((IPerformsFileSystemOperations)xmlMetadataWrapper).LoadFromFileSystem(dirPath);
                return xmlMetadataWrapper.GetMetadata();
            }

            if (legacyFormatWrapper.ExistsInDir(dirPath))
            {
                ((IPerformsFileSystemOperations)legacyFormatWrapper).LoadFromFileSystem(dirPath);
                return legacyFormatWrapper.GetMetadata();
            }

            throw new FileNotFoundException("No valid metadata files found in " + dirPath);
        }

        public static bool AnyMetadataExistsInDir(string dirPath)
        {
            try
            {
                LegacyProjectMetadataWrapper legacyFormatWrapper = new LegacyProjectMetadataWrapper();
                XmlMetadataWrapper xmlMetadataWrapper = new XmlMetadataWrapper();

                return xmlMetadataWrapper.ExistsInDir(dirPath) || legacyFormatWrapper.ExistsInDir(dirPath);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static ProjectMetadata ReadNewFromLegacy(ProjectInfo legacyData)
        {
            return new ProjectMetadata
            {
                MajorVersion = legacyData.MajorVersion,
                MinorVersion = legacyData.MinorVersion,
                SystemModel = legacyData.SystemModel,
                SavedClients = legacyData.ProxyClients,
                SystemSoftwareVersionsStr = legacyData.SystemSoftwareVersion,
                FullPathOnDisk = legacyData.FullPath,
                IsTemplateFile = legacyData.IsSystemTemplate,
                SystemInfoStr = ProjectMetadata.MakeSystemInfoStr(legacyData.SystemModel.ToString(), PRIRORA.DisplayUtils.DisplayNames.SampleRateDisplayNames.ToDisplayName(SampleRate.Rate48KHZ))
            };
        }

    }

    public class ProjectMetadataReader : FileMetadataReader
    {
        private const string currentMetadataId = "CurrentXML";
        private const string legacyInfoId = "LegacyBin";
        private const string userNotesId = "ProjXMLUserNotes";

        private readonly SerializedObjectZipHelper projectZipUnpacker = new SerializedObjectZipHelper();

        public ProjectMetadataReader()
        {
            LegacyMetadataSerializationBinder legacyMetadataSerializationBinder = new LegacyMetadataSerializationBinder();
            projectZipUnpacker.AddObjectData(new SerializedObjectZipHelper.ObjectData() { ObjectId = legacyInfoId, ObjectType = typeof(ProjectInfo), Serializer = SerializerType.Binary, BinSerializerBinder = legacyMetadataSerializationBinder, ZipEntry = "Clients.dat" });
            projectZipUnpacker.AddObjectData(new SerializedObjectZipHelper.ObjectData() { ObjectId = currentMetadataId, ObjectType = typeof(ProjectMetadata), Serializer = SerializerType.Xml, ZipEntry = "Info.xml" });
            projectZipUnpacker.AddObjectData(new SerializedObjectZipHelper.ObjectData() { ObjectId = userNotesId, ObjectType = typeof(ArchiveNotes), Serializer = SerializerType.Xml, ZipEntry = "Notes.xml" });
        }

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("ProjectMetadataReader", SourceLevels.Warning);

        protected override FileMetadata GetFileMetadata(NetworkTypes.DirItem item)
        {
            string fullPath = item.ItemFullPath;
            FileMetadata metadata = base.GetFileMetadata(item);
            base.GetZipFileComments(metadata, item.ItemFullPath);

            try
            {
                var results = projectZipUnpacker.GetObjectsFromZip(fullPath);

                if (results.ContainsKey(currentMetadataId))
                {
                    ProjectMetadata frontEndInfo = (ProjectMetadata)results[currentMetadataId].TheObject;

                    metadata.ModelStr = frontEndInfo.SystemModel.ToDescription();
                    metadata.SampleRateStr = string.IsNullOrEmpty(frontEndInfo.SystemSampleRateStr) ? "Unknown" : frontEndInfo.SystemSampleRateStr;

                    metadata.SystemInfo = ProjectMetadata.MakeSystemInfoStr(metadata.ModelStr, metadata.SampleRateStr);
                    metadata.ModTime = frontEndInfo.LastSavedTime.ToString();
                    metadata.DataVersionInfo = "V" + frontEndInfo.MajorVersion + "." + frontEndInfo.MinorVersion;
                    metadata.SystemVersionInfo = frontEndInfo.SystemSoftwareVersionsStr;

                    if (frontEndInfo.SystemModel.IsInBroadcastFamily())
                        metadata.Product = FileMetadata.ProductFamily.Broadcast;
                    else if (frontEndInfo.SystemModel.IsInLiveFamily())
                        metadata.Product = FileMetadata.ProductFamily.Live;
                    else
                        metadata.Product = FileMetadata.ProductFamily.Unknown;

                    if (results.ContainsKey(userNotesId))
                    {
                        // this is a project file with MetaData Container Version >= 5.0
                        ArchiveNotes userEditable = (ArchiveNotes)results[userNotesId].TheObject;
                        metadata.Notes = userEditable.UserEditableNotes;
                    }
                }
                else if (results.ContainsKey(legacyInfoId))
                {
                    ProjectInfo names = (ProjectInfo)results[legacyInfoId].TheObject;
                    metadata.SystemInfo = ProjectMetadata.MakeSystemInfoStr(names.SystemModel.ToDescription(), PRIRORA.DisplayUtils.DisplayNames.SampleRateDisplayNames.ToDisplayName(SampleRate.Rate48KHZ));
                    metadata.ModelStr = names.SystemModel.ToDescription();
                    metadata.SampleRateStr = PRIRORA.DisplayUtils.DisplayNames.SampleRateDisplayNames.ToDisplayName(SampleRate.Rate48KHZ);
                    metadata.ModTime = File.GetLastWriteTime(fullPath).ToString();
                    metadata.DataVersionInfo = "V" + names.MajorVersion + "." + names.MinorVersion;
                    metadata.SystemVersionInfo = names.SystemSoftwareVersion;
                    metadata.Product = FileMetadata.ProductFamily.Live;
                }

                if (fullPath.StartsWith(SystemFilePaths.SystemProjectsDir))
                {
                    metadata.IsSystemTemplateItem = true;
                }
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Problems getting metadata for item {0}: {1}", fullPath, ex.Message);
            }

            return metadata;
        }

        protected override string GetNameWithoutExtensions(string itemName) => FileExtensionUtilsEx.GetNameWithoutFinalExtension(itemName);

        protected override string GetSystemTemplatesDirPath() => SystemFilePaths.SystemProjectsDir;
    }
}
