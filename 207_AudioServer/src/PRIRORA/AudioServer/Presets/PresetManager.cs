using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.UtilsLib;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace PRIRORA.AudioServer.Presets
{
    /// <summary>
    /// The presets navigators the menus' preset browsers (190's PresetsBrowserViewModel) show: the setup menu's, the
    /// channel details' and insert effects', and the effects page's. Each browses the presets folder for preset
    /// files (a whole effects rack's ".fxrackpre", an effects slot's ".fxpre"), and a preset picked in a browser is
    /// highlighted in it.
    /// </summary>
    public sealed class PresetManager : Singleton<PresetManager>
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PresetManager");
        private readonly List<PresetNavigatorFunction> m_navigators = new List<PresetNavigatorFunction>();

        public void Init()
        {
            try
            {
                Directory.CreateDirectory(SystemFilePaths.SystemPresetsDir);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot make the presets folder {0}: {1}", SystemFilePaths.SystemPresetsDir, e.Message);
            }

            // At the ids the menus' groups name them: the setup menu (026), the channel view (088), the effects menu (024).
            m_navigators.Add(new PresetNavigatorFunction("Setup Menu Presets Navigator", AssignerRegularity.PersistNode));
            m_navigators.Add(new PresetNavigatorFunction("Chan Details Presets Navigator", AssignerRegularity.Master));
            m_navigators.Add(new PresetNavigatorFunction("Chan Insert Effects Presets Navigator", AssignerRegularity.Master));
            m_navigators.Add(new PresetNavigatorFunction("Effects Page Presets Navigator", AssignerRegularity.SystemStart));
        }

        private sealed class PresetNavigatorFunction : AssignerFunction, IFileBrowserDisplayHandler
        {
            private readonly PresetsBrowserCommandHandler m_browser;

            public PresetNavigatorFunction(string name, AssignerRegularity regularity)
                : base(name, regularity, 0, 0, DisplayAs.FileBrowser, null, InputValidity.TextOnly, OutputValidity.TextOnly, DisplayUnits.None)
            {
                m_browser = new PresetsBrowserCommandHandler(this);
                m_browser.UpdateBrowser();
            }

            protected override void Input(ValueEventArgs e)
            {
                m_browser.InputFromDisplay(e);
            }

            public void SendBrowseData(ValueEventArgs guiData)
            {
                SendToDisplays(guiData);
            }

            public void ReportError(string errorStr)
            {
                StatusBar.SendMessage(new ErrorMsgEventArgs(errorStr, MsgAssignerArgs.StatusMessageDuration.Long));
            }
        }

        /// <summary>A one-pane browser of the presets folder that highlights the preset a menu selects.</summary>
        private sealed class PresetsBrowserCommandHandler : FileBrowserCommandHandler
        {
            public PresetsBrowserCommandHandler(IFileBrowserDisplayHandler handler)
                : base(handler, new PresetNameCreator(), false)
            {
                SystemTopLevelDir = UserTopLevelDir = SystemFilePaths.SystemPresetsDir;
                MdReader = new PresetMetadataReader();
                m_guiData = new FileNavigatorAssignerArgs { BrowserIsEnabled = m_browserUiEnabled };
                ChangeDisk(BrowserPaneType.Left, FileSystemFuncs.DiskMgr.UserDataDriveName);
            }

            public override void InputFromDisplay(ValueEventArgs valEvArg)
            {
                if (valEvArg is PresetCmdAssignerArgs preset && preset.PresetCmd == PresetCommand.Select)
                {
                    lock (m_lock)
                        m_highlightedPath = preset.PathArgument;
                    UpdateBrowser();
                    return;
                }
                base.InputFromDisplay(valEvArg);
            }

            protected override List<string> GetExtensionFilterList() => new List<string> { ".fxrackpre", ".fxpre" };
        }

        private sealed class PresetNameCreator : DisplayNameCreator
        {
            public override void MakeDisplayName(DirItem di)
            {
                SetNameAndExtension(di, di.ItemName.LastIndexOf('.'));
                di.UIName = di.IsDirectoryType ? di.ItemName : di.ItemMetaData.DisplayName;
            }
        }

        private sealed class PresetMetadataReader : FileMetadataReader
        {
            protected override string GetNameWithoutExtensions(string itemName) => itemName.GetNameWithoutFinalExtension();

            protected override string GetSystemTemplatesDirPath() => SystemFilePaths.SystemPresetsDir;
        }
    }
}
