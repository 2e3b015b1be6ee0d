/*
 * Implements steps that load, check, convert and deploy per-client show data. The
 * ClientSetPaneEditor subclasses pick a client's project items by item name plus either client tag
 * or component type. For a FileCabinet, they also add the items under it in natural order.
 * ConfigOptionsPaneEditor loads metadata from a directory and rejects it on model, major version
 * or sample rate mismatch before publishing it. The ReferenceConverterPaneEditor subclasses differ
 * in how they name a client's data folder and which item objects they allocate. The remaining
 * steps queue or run client work requests: data version checks, safe shutdown between command-mode
 * switches, callbacks, temp cleanup, and a copy-then-sync sequence.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using LZ4;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform;
using PRIRORA.RalneRen.Platform.ModelCompatibility;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using Options;

namespace Project
{
    /// <summary>
    /// Strategy for finding the project items that belong to one client; subclasses supply only the
    /// match predicate, and ConnectDevice adds the cabinet expansion.
    /// </summary>
    internal abstract class ClientSetPaneEditor
    {
        private ProxyClientDetails _proxyClient;

        /// <summary>
        /// Set only by the derived constructors; both predicates read TagName or Type from it, so
        /// it must be set before ConnectDevice is called.
        /// </summary>
        protected ProxyClientDetails ProxyDetails
        {
            get { return _proxyClient; }
            set { _proxyClient = value; }
        }

        /// <summary>
        /// Matches come first, in input order, followed by any descendants when the status item is
        /// a FileCabinet. For cabinet "Lib" with items "Lib", "Lib10" and "Lib2", the result is the
        /// "Lib" match (if the predicate accepts it), then "Lib2" and "Lib10". The prefix list is
        /// not filtered by the predicate.
        /// </summary>
        public IEnumerable<BinaryProjectItemData> ConnectDevice(IEnumerable<BinaryProjectItemData> deviceTargets, ProjectItemStatusData currentPath)
        {
            var fileFiles = deviceTargets.Where(valuesDisposed => SplitFunction(valuesDisposed, currentPath.ItemName)).ToList();
            if (currentPath.ItemType == ProjectItemType.FileCabinet)
            {
                // The exact name is excluded here so the cabinet item itself can only come from
                // the predicate list, never twice.
                var filesProcess = deviceTargets.Where(projectItemData => projectItemData.ItemName.StartsWith(currentPath.ItemName) && projectItemData.ItemName != currentPath.ItemName).ToList();
                // Natural, case-sensitive ordering puts "Lib2" before "Lib10", unlike plain
                // ordinal ordering.
                filesProcess = filesProcess.OrderBy(i => i.ItemName, NaturalSortComparer.AscendingCaseSensitive).ToList();
                fileFiles.AddRange(filesProcess);
            }
            return fileFiles;
        }

        /// <summary>
        /// Decides whether an item belongs to this editor's client; the string argument is the
        /// status item's name that must be matched.
        /// </summary>
        protected abstract bool SplitFunction(BinaryProjectItemData opend, string listSize);
    }

    internal class ServerDictionaryPaneEditor : ClientSetPaneEditor
    {
        internal ServerDictionaryPaneEditor(ProxyClientDetails currentFile)
        {
            ProxyDetails = currentFile;
        }

        /// <summary>
        /// Requires both an exact item name and an exact client tag equal to the proxy's TagName.
        /// </summary>
        protected override bool SplitFunction(BinaryProjectItemData fileFile, string directoryPath)
        {
            return fileFile.ItemName == directoryPath && fileFile.ClientTagName == ProxyDetails.TagName;
        }
    }

    internal class SelectionTokenPaneEditor : ClientSetPaneEditor
    {
        internal SelectionTokenPaneEditor(ProxyClientDetails currentFile)
        {
            ProxyDetails = currentFile;
        }

        protected override bool SplitFunction(BinaryProjectItemData myFile, string currentName)
        {
            // A null ClientTagName is rejected first because Contains would otherwise throw. A tag
            // matches when it contains the component type's text, so type AuxAudioMixer matches
            // tag "AuxAudioMixer0".
            return myFile.ClientTagName != null && (Equals(myFile.ItemName, currentName) && myFile.ClientTagName.Contains(ProxyDetails.Type.ToString()));
        }
    }

    /// <summary>
    /// Work element that reads show metadata from a directory, validates it against this console,
    /// and publishes a wrapper for later steps.
    /// </summary>
    internal class ConfigOptionsPaneEditor : WorkElement
    {
        private readonly string _listPath;
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("ReadMetadataWorkElement", SourceLevels.Information);

        public ConfigOptionsPaneEditor(WorkElement writeLine, string loadPath)
            : base(writeLine, "Read client metadata")
        {
            _listPath = loadPath;
        }

        /// <summary>
        /// Validation runs before anything is added, so a failing check leaves OutputData and
        /// FeedbackData untouched. The same wrapper object goes into both lists.
        /// </summary>
        protected override void DoTheWork()
        {
            ProjectMetadata process = RemoveTreeNode();
            ViewWindow(process);
            // The wrapper holds a ProjectMetadata constructed from the loaded one rather than the
            // loaded reference passed in.
            var callback = new XmlMetadataWrapper { Metadata = new ProjectMetadata(process) };
            OutputData.Add(callback);
            FeedbackData.Add(callback);
            Trace.TraceEvent(TraceEventType.Information, 0, @"Showfile metadata:");
            Trace.TraceEvent(TraceEventType.Information, 0, process.ToLogString());
        }

        /// <summary>
        /// Every failure path sets UserErrorMessage before throwing, so the caller can show a
        /// readable reason alongside the exception.
        /// </summary>
        private ProjectMetadata RemoveTreeNode()
        {
            if (!Directory.Exists(_listPath))
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Cannot find directory \"{0}\"", _listPath);
                UserErrorMessage = @"Cannot find the metadata for this show.";
                throw new DirectoryNotFoundException(@"No directory for client load data.");
            }

            ProjectMetadata loadedMetadata;
            try
            {
                loadedMetadata = MetadataUtils.LoadMetadataFromDir(_listPath);
                // Casting to object forces a reference null test that ignores any overloaded == on
                // ProjectMetadata.
                if ((object)loadedMetadata == null)
                {
                    // Thrown inside the try so a null result goes through the same logging and
                    // user-message path as a loader exception.
                    throw new NullReferenceException(@"Null metadata!");
                }
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, @"ReadTheMetadata deserialization failed with {0}", ex);
                UserErrorMessage = @"Bad or incompatible data during load.";
                // A bare rethrow keeps the original exception and stack trace after the log entry
                // and message are set.
                throw;
            }
            return loadedMetadata;
        }


        /// <summary>
        /// The three checks run in order: model, then major version, then sample rate. The first
        /// failure throws, so later checks are skipped.
        /// </summary>
        private void ViewWindow(ProjectMetadata valuesDisposed)
        {
            Trace.TraceEvent(TraceEventType.Verbose, 0, "TestDataCompatibility: got metadata {0}", valuesDisposed.ToDiagString());
            GenerateTreeNode(valuesDisposed);
            ExtractDialog(valuesDisposed);
            DeployForm(valuesDisposed);
        }

        private void GenerateTreeNode(ProjectMetadata valuesDisposed)
        {
            // The saved system model must be one of the models this build can load from; otherwise
            // the message names both the data's model and the current one.
            if (!ModelShowfileCompatibility.ModelsToLoadFrom.Contains(valuesDisposed.SystemModel))
            {
                var supported = valuesDisposed.SystemModel;
                var model = SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue();
                Trace.TraceEvent(TraceEventType.Error, 0, "Cannot load a show from {0} on {1}.", supported, model);
                UserErrorMessage = string.Format("Cannot load a showfile from {0} on {1}.", supported, model);
                throw new InvalidDataException(string.Format("Incompatible showfile data model. Us {0}, data {1}.", model, supported));
            }
        }

        private void ExtractDialog(ProjectMetadata valuesDisposed)
        {
            // Versions up to 5 pass and 6 or higher is rejected; there is no lower bound here.
            if (valuesDisposed.MajorVersion > 5)
            {
                Trace.TraceEvent(TraceEventType.Error, 0,
                    "Incompatible project data major version. Us {0}, data {1}", 5,
                    valuesDisposed.MajorVersion);
                UserErrorMessage = string.Format("Cannot load this show. Version too new (v{0}).", valuesDisposed.MajorVersion);
                throw new InvalidDataException(
                    string.Format("Incompatible project data major version. Us {0}, data {1}",
                        5, valuesDisposed.MajorVersion));
            }
        }

        private void DeployForm(ProjectMetadata valuesDisposed)
        {
            // The sample rate only has to match when the console supports neither interop mode nor
            // rate-agnostic processing. For example, data saved at one rate fails when the
            // console's current setting differs.
            if (!Options.Options.SupportsInteropMode && !Options.Options.HasSampleRateAgnosticProcessingCapabilities)
            {
                var selected = SystemSettingsViewer.TheSettingsViewer.CurrentSampleRate.GetValue();
                if (valuesDisposed.SystemSampleRate != selected)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0,
                        "Incompatible sample rate. Us {0}, data {1}", selected,
                        valuesDisposed.SystemSampleRate);

                    UserErrorMessage = string.Format("Cannot load a show with {0} sample rate on console set to {1} sample rate.",
                        valuesDisposed.SystemSampleRate.ToDescription(), selected.ToDescription());

                    throw new InvalidDataException(string.Format("Incompatible sample rate. Us {0}, data {1}",
                        selected, valuesDisposed.SystemSampleRate));
                }
            }
        }
    }

    /// <summary>
    /// Loads the instance of each client, extracts data,  reserializes into a one-document
    /// per-client form.
    /// </summary>
    internal class FormSerializerPaneEditor : ReferenceConverterPaneEditor
    {

        public FormSerializerPaneEditor(WorkElement valuesDisposed, string paidAt, List<ProxyClient> editIndex,
            ProjectMetadata currentPath)
            : base(valuesDisposed, paidAt, editIndex, currentPath)
        {
        }

        /// <summary>
        /// The saved-client list is replaced before SelectBookmark runs. Files in the two fixed
        /// local tag folders are deleted afterwards.
        /// </summary>
        protected override void DoTheWork()
        {
            HideVector();
            SelectBookmark();
            FormatSolution("LocalAudioServer1");
            FormatSolution("LocalFrontPanel1");
        }

        private void HideVector()
        {
            currentPath.TraceEvent(TraceEventType.Information, 0, @"LoadAllVersion1ClientData called for {0}",
                Metadata.FullPathOnDisk);
            // The list is cleared and refilled with two fixed local clients whose tags match the
            // folder names FormatSolution cleans.
            Metadata.SavedClients.Clear();

                Metadata.SavedClients.Add(new ProxyClientDetails(new ClientDetails(ComponentType.AuxAudioMixer, "localhost", "dummy", 1, -1), "127.0.0.1", true)
                {
                    TagName = "LocalAudioServer1"
                });
                Metadata.SavedClients.Add(new ProxyClientDetails(new ClientDetails(ComponentType.FrontPanel, "localhost", "dummy", 1, -1), "127.0.0.1", true)
                {
                    TagName = "LocalFrontPanel1"
                });
        }

        private void FormatSolution(string valuesDisposed)
        {
            currentPath.TraceEvent(TraceEventType.Information, 0, @"ClearVersion1ClientFiles called for {0}", valuesDisposed);
            // Each name yielded for the tag folder is joined to that same folder again and
            // deleted.
            foreach (var configType in GenerateFunction(Path.Combine(DataPath, valuesDisposed)))
            {
                File.Delete(Path.Combine(DataPath, valuesDisposed, configType));
            }
        }

        /// <summary>
        /// Allocates legacy items that carry a memory stream and an LZ4 compressing stream over it.
        /// Both are handed to the item, and nothing here flushes or disposes them.
        /// </summary>
        protected override BinaryProjectItemData AllocateTreeNode(string directoryDataRootName, string currentLaneName, string currentWindowName)
        {
            var path = new MemoryStream();
            var objectStream = new LZ4Stream(path, CompressionMode.Compress, false, 1048576);
            return new LegacyProjectItemData(directoryDataRootName, currentLaneName, currentWindowName) { MemStream = path, CompressionStream = objectStream };
        }

        /// <summary>
        /// Only a local client with NetworkIndex 1 maps to Type plus "0", for example
        /// "FrontPanel0". Every other client maps to "dummy".
        /// </summary>
        protected override string AttachMethod(ProxyClientDetails preferencesFolder)
        {
            if (preferencesFolder.IsLocal && preferencesFolder.NetworkIndex == 1)
            {
                return string.Format("{0}{1}", preferencesFolder.Type.ToString(), 0);
            }

            return "dummy";
        }
    }

    internal class WindowCollectionPaneEditor : ReferenceConverterPaneEditor
    {
        public WindowCollectionPaneEditor(WorkElement valuesDisposed, string paidAt, List<ProxyClient> editIndex, ProjectMetadata currentPath)
            : base(valuesDisposed, paidAt, editIndex, currentPath)
        {
        }

        /// <summary>
        /// Runs SelectBookmark first, then removes any per-client folders named by type and index.
        /// </summary>
        protected override void DoTheWork()
        {
            SelectBookmark();
            SortBitmap();
        }

        protected override BinaryProjectItemData AllocateTreeNode(string directoryDataRootName, string currentLaneName, string currentWindowName)
        {
            return new LoadableBinaryItemData(directoryDataRootName, currentLaneName, currentWindowName);
        }

        protected override string AttachMethod(ProxyClientDetails preferencesFolder)
        {
            // Local clients always use index 0, and remote ones their NetworkIndex. A remote
            // AuxAudioMixer at index 3 maps to "AuxAudioMixer3".
            uint proxyIndex = preferencesFolder.IsLocal ? 0 : preferencesFolder.NetworkIndex;
            return string.Format("{0}{1}", preferencesFolder.Type.ToString(), proxyIndex);
        }

        /// <summary>
        /// Each existing folder is deleted recursively. An exception is logged and swallowed, and
        /// it stops the deletion of the remaining folders.
        /// </summary>
        private void SortBitmap()
        {
            try
            {
                foreach (var proxy in ProxyClients)
                {
                    var file = AttachMethod(proxy.Details);
                    var connection = Path.Combine(DataPath, file);
                    if (Directory.Exists(connection))
                    {
                        currentPath.TraceEvent(TraceEventType.Information, 0,
                            "Deleting {0} because proxy will save an new v5 dir name", connection);
                        Directory.Delete(connection, true);
                    }
                }
            }
            catch (Exception ex)
            {
                currentPath.TraceEvent(TraceEventType.Error, 0, "DeleteLegacyDirectoryNames threw {0}", ex);
            }
        }

        /// <summary>
        /// True when any proxy's folder name equals the tag, using a case-sensitive ordinal
        /// comparison.
        /// </summary>
        private bool ProcessStream(string tag)
        {
            return ProxyClients.Any(p => AttachMethod(p.Details).Equals(tag));
        }
    }

    /// <summary>
    /// Leaf instance, loads and organizes 1 client's disk data into the projct.
    /// </summary>
    internal class DriveStreamPaneEditor : ReferenceConverterPaneEditor
    {
        /// <summary>
        /// Leaf editor whose folder name is the client's TagName unchanged.
        /// </summary>
        public DriveStreamPaneEditor(WorkElement valuesDisposed, string paidAt, List<ProxyClient> editIndex, ProjectMetadata currentPath)
            : base(valuesDisposed, paidAt, editIndex, currentPath)
        {
        }

        protected override void DoTheWork()
        {
            SelectBookmark();
        }

        protected override BinaryProjectItemData AllocateTreeNode(string directoryDataRootName, string currentLaneName, string currentWindowName)
        {
            return new LoadableBinaryItemData(directoryDataRootName, currentLaneName, currentWindowName);
        }

        protected override string AttachMethod(ProxyClientDetails preferencesFolder)
        {
            return preferencesFolder.TagName;
        }
    }

    internal class EditorOptionsPaneEditor : ProjectEventArgsPaneEditor
    {
        private readonly ClientWorkElement _compositeAccessor;
        private readonly ClientSetPaneEditor _versionSet;

        public EditorOptionsPaneEditor(WorkElement valuesDisposed, string currentPath, ProxyClient proxyController, ClientSetPaneEditor versionSet)
            : base(valuesDisposed, currentPath, proxyController)
        {
            // The check request is keyed by the client's tag; its input items are gathered in
            // DoTheWork before it runs.
            _compositeAccessor = new ClientWorkElement(
                this, proxyController, new CheckDataVersionWorkRequest(proxyController.Details.TagName));
            _versionSet = versionSet;
        }

        protected override void DoTheWork()
        {
            // Folder items are skipped. For every other status item, the version-set strategy
            // picks matching inputs and only the first match is used.
            foreach (var mProj in AllocateDeployment().Where(projectItemData => projectItemData.ItemType != ProjectItemType.Folder))
            {
                // eg find project item data
                var item = _versionSet.ConnectDevice(InputData.OfType<BinaryProjectItemData>(), mProj).FirstOrDefault();
                if (item != null)
                {
                    // The copy carries this proxy's tag and only the header extracted from the
                    // item's data, not the full payload.
                    _compositeAccessor.InputData.Add(new BinaryProjectItemData
                    {
                        ClientTagName = _compositeAccessor.Proxy.Details.TagName,
                        Data = ClientDataHeader.ExtractDataheader(item.Data),
                        ItemName = item.ItemName,
                        ItemFileName = item.ItemFileName
                    });
                }
            }

            // Runs once after all inputs are gathered, even when no item matched and the input is
            // empty.
            _compositeAccessor.Run();
        }
    }

    /// <summary>
    /// Removes the temporary directory that was used to move large files to one client, named by
    /// that client's tag.
    /// </summary>
    internal class DeploymentEventArgsPaneEditor : WorkElement
    {
        private readonly ProxyClient _proxyController;

        public DeploymentEventArgsPaneEditor(WorkElement valuesDisposed, string listElement, ProxyClient proxyController)
            : base(valuesDisposed, listElement)
        {
            _proxyController = proxyController;
        }

        protected override void DoTheWork()
        {
            // Delete the directory we used to move big files to the client
            string proxyControllerDir = Path.Combine(SystemFilePaths.ProjectTempDir, _proxyController.Details.TagName);
            // Checked first so a missing directory is not an error; the delete is recursive.
            if (Directory.Exists(proxyControllerDir))
            {
                Directory.Delete(proxyControllerDir, true);
            }
        }
    }

    internal class IconPaneEditor : WorkElement
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("CommandCallbackWorkElement");

        private readonly CallbackOpType _callbackType;
        private readonly ProxyClientDetails _proxyDetails;

        /// <summary>
        /// The element's name is built from the callback type and the client tag, for example
        /// "&lt;type&gt; Callbacks for LocalFrontPanel1".
        /// </summary>
        public IconPaneEditor(WorkElement valuesDisposed, CallbackOpType callbackType, ProxyClientDetails proxyDetails,
            ThreadPriority? countTotal = null)
            : base(valuesDisposed, callbackType + @" Callbacks for " + proxyDetails.TagName, countTotal)
        {
            _callbackType = callbackType;
            _proxyDetails = proxyDetails;
        }

        protected override void DoTheWork()
        {
            // Handlers are looked up on the shared project singleton's server for this callback
            // type.
            var callbackHandlers = Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Callbacks.ConnectDevice(_callbackType);

            Trace.TraceEvent(TraceEventType.Information, 0, "DoTheWork calling for client {0} callback type {1}",
                _proxyDetails.TagName, _callbackType);
            // Handlers are called one at a time in list order; an exception from one stops the
            // rest.
            callbackHandlers.ForEach(UnregisterSymbol);
        }

        private void UnregisterSymbol(IProjectCallback projectCallback)
        {
            projectCallback.DoCallback(_proxyDetails, _callbackType);
        }
    }

    internal class BookmarkStackPaneEditor : ProjectEventArgsPaneEditor
    {
        public BookmarkStackPaneEditor(WorkElement valuesDisposed, string currentPath, ProxyClient proxyController)
            : base(valuesDisposed, currentPath, proxyController)
        {
        }

        /// <summary>
        /// Work items run one after another. After each one, its user description is added to
        /// FeedbackData for progress display.
        /// </summary>
        protected override void DoTheWork()
        {
            foreach (var workItem in NavigateForm())
            {
                workItem.Run();
                FeedbackData.Add(
                    new WorkElementStringData
                    {
                        StringData = workItem.Info.UserDescription
                    });
            }
        }

        /// <summary>
        /// Builds the sequence: unsafe mode, a shutdown request per item, a wait request per item,
        /// then normal mode. For items A and B, that is Unsafe, Shutdown A, Shutdown B, Wait A,
        /// Wait B, Normal, in the order the list has after Reverse. Every shutdown is issued before
        /// any wait.
        /// </summary>
        private IEnumerable<WorkElement> NavigateForm()
        {
            var result = new List<WorkElement>
            {
                new ClientWorkElement(
                    this, Proxy, new CommandModeWorkRequest(Proxy.Details.TagName,
                        CommandMode.UnSafe))
            };

            // Both passes use this same list object, so shutdown and wait requests follow one
            // order.
            var deploymentDetails = AllocateDeployment();
            deploymentDetails.Reverse();

            result.AddRange(ShowXmlFile(deploymentDetails));
            result.AddRange(NavigateProcess(deploymentDetails));

            result.Add(new ClientWorkElement(
                this, Proxy, new CommandModeWorkRequest(Proxy.Details.TagName,
                    CommandMode.Normal)));

            return result;
        }

        /// <summary>
        /// ToList builds each element once, so enumerating the result again does not create fresh
        /// requests.
        /// </summary>
        private IEnumerable<ClientWorkElement> ShowXmlFile(IEnumerable<ProjectItemStatusData> deploymentDetails)
        {
            return deploymentDetails.Select(AttachStore).ToList();
        }

        private IEnumerable<ClientWorkElement> NavigateProcess(IEnumerable<ProjectItemStatusData> deploymentDetails)
        {
            return deploymentDetails.Select(FindComponent).ToList();
        }

        private ClientWorkElement AttachStore(ProjectItemStatusData projectItemStatusData)
        {
            return new ClientWorkElement(
                this, Proxy, new SafeShutdownWorkRequest(
                    projectItemStatusData.ItemName, Proxy.Details.TagName));
        }

        private ClientWorkElement FindComponent(ProjectItemStatusData projectItemStatusData)
        {
            return new ClientWorkElement(
                this, Proxy, new WaitForSafeShutdownCompletionWorkRequest(
                    projectItemStatusData.ItemName, Proxy.Details.TagName));
        }
    }

    internal class IconOptionsPaneEditor : ToolboxDictionaryPaneEditor
    {
        private readonly WorkElement dataInstance;
        private readonly WorkElement cancelHeader;
        private readonly GroupConverterPaneEditor nameCount;
        private readonly ProxyClientDetails nodeCollection;

        /// <summary>
        /// The base gets a one-client list holding only the target proxy. The source proxy is used
        /// only by the load step.
        /// </summary>
        public IconOptionsPaneEditor(int valuesDisposed, string currentPath, ProxyClient currentWindow, ProxyClient parentNames)
            : base(valuesDisposed, currentPath, new List<ProxyClient> { parentNames }, ActivatorFactoryPaneEditor.ActivatorFactory)
        {
            nodeCollection = parentNames.Details;
            // Loads the source client's data with the version-1 load mode.
            DataLoadWork = new MenuContextPaneEditor(this, @"Copy proxy client " + currentWindow.Details, currentWindow,
                SaveRequestDataMode.LoadAllVersion1ClientData);

            dataInstance = new GroupPaneEditor(this, SystemFilePaths.ProjectTempDir);
            cancelHeader = new WindowEditorPaneEditor(this, @"Create file metadata after sync",
                SystemFilePaths.ProjectTempDir, new List<ProxyClientDetails> { nodeCollection });
            nameCount = new GroupConverterPaneEditor(this, @"Copy to background dir after sync",
                SystemFilePaths.ProjectTempDir);
        }

        protected override void DoTheWork()
        {
            // After loading, every item is retagged to the target client so later steps treat it
            // as the target's data.
            DataLoadWork.Run();
            foreach (var projectItemData in DataLoadWork.OutputData.OfType<BinaryProjectItemData>())
            {
                projectItemData.ClientTagName = nodeCollection.TagName;
            }

            // Input order is the loaded items first, then the metadata output appended after the
            // metadata step has run.
            dataInstance.InputData.AddRange(DataLoadWork.OutputData);
            // The metadata step runs first, so its output is complete when it is added.
            cancelHeader.Run();
            dataInstance.InputData.AddRange(cancelHeader.OutputData);
            // Called after the inputs are gathered and before the copy step runs.
            RegisterActivator();
            dataInstance.Run();
            // The background-directory copy runs last, after the main copy has finished.
            nameCount.Run();
        }
    }
}
