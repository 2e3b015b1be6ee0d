/*
 * Extends the dual-pane browser for show files that have template modes. Template mode events set
 * or clear an editing-inhibitor token, and they also switch disk browsing, edit mode and
 * new-folder creation on or off. Each time the left pane's contents change, the save-as validation
 * rule is pointed at that pane's current directory and at its unfiltered contents.
 */
using System;
using System.Runtime.CompilerServices;

using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
    public class ShowfilesFileBrowserViewModel : DualPaneFileBrowserViewModel
    {
        private const string EditingDisabledReason = "Template Mode active";
        private TemplatesViewModel _templates;

        public ShowfilesFileBrowserViewModel(IFileSystemCommandHandler cmdHandler, TemplatesViewModel templates, FsNodeViewModelCreator nodeCreator, string extraInvalidPathNameChars) :
            base(cmdHandler, nodeCreator, extraInvalidPathNameChars, null, true, "ShowfilesMain", true, "ShowfilesEdit")
        {
            // Templates must be assigned before the subscriptions below, which dereference it.
            AddChildren(Templates = templates);
            Templates.LoadTemplatesModeActiveChanged += DisableFileBrowserForEdits;
            Templates.ManageTemplatesModeActiveChanged += EnableFileBrowserForEdits;
            LeftFileBrowser.CurrentDirContentsChanged += OnDirContentsChanged;
        }

        /// <summary>
        /// Save-as names are checked against the ".show" suffix.
        /// </summary>
        private readonly SaveFileValidationRule _saveAsValidationRule = new SaveFileValidationRule { SaveFileSuffix = ".show" };

        private void OnDirContentsChanged(object sender, EventArgs e)
        {
            // Unfiltered contents are passed, so the check also sees entries that the pane's
            // filter leaves out.
            SaveAsValidationRule.ParentDirContents = LeftFileBrowser.CurrentUnfilteredDirContents;
            SaveAsValidationRule.ParentDirectory = LeftFileBrowser.CurrentDirectoryNode;
        }

        public TemplatesViewModel Templates
        {
            get => _templates;
            private set => _templates = value;
        }

        public SaveFileValidationRule SaveAsValidationRule => _saveAsValidationRule;

        private void EnableFileBrowserForEdits(object sender, EventArgs e)
        {
            // Both handlers use the same reason string, so there is one token, driven by whether
            // any template mode is active.
            SetEditInhibitorToken(EditingDisabledReason, !Templates.NoTemplatesModeActive);
            EditModeEnabled = Templates.ManageUserTemplatesModeActive;
            // Managing user templates turns on edit mode and turns off disk switching in the right
            // pane.
            RightFileBrowser.SetDiskBrowserEnabled(!Templates.ManageUserTemplatesModeActive); 
        }

        private void DisableFileBrowserForEdits(object sender, EventArgs e)
        {
            SetEditInhibitorToken(EditingDisabledReason, !Templates.NoTemplatesModeActive);
            var loadTemplatesModeActive =
                Templates.LoadSystemTemplatesModeActive || Templates.LoadUserTemplatesModeActive;
            // While system or user templates are being loaded, the left pane cannot change disk or
            // create folders.
            LeftFileBrowser.SetDiskBrowserEnabled(!loadTemplatesModeActive);
            LeftFileBrowser.NewDirectory.Enabled = !loadTemplatesModeActive;
        }
    }
}
